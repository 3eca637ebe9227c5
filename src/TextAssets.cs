/*
 * Component holding an inspector-set array of text assets, with a lookup that skips null slots and
 * returns the first asset whose name matches exactly, or null if none does.
 */
using UnityEngine;

public class TextAssets : MonoBehaviour
{
    public string AssetPath;

    [Button("SetAssetList", "セット")] public int SetAssetButton;

    public TextAsset[] AssetList;

    public TextAsset GetAsset(string name)
    {
        foreach (var asset in AssetList)
        {
            if (asset == null)
            {
                continue;
            }
            if (asset.name != name)
            {
                continue;
            }

            return asset;
        }

        return null;
    }

    public void SetAssetList()
    {
    }
}
