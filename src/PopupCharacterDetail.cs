/*
 * Shows a character detail popup. Init attaches its canvas to the main camera, fills it from a
 * ModelData, and wires the close button to play a sound and destroy the popup. LoadData requests
 * the portrait asynchronously, sets the rarity marks, writes the name, costume and stat texts, and
 * shows the name and detail of a SkillData built from CharacterSkillCN.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;
using CodeStage.AntiCheat.ObscuredTypes;
using HERO;

public class PopupCharacterDetail : UIBase {
	//=============================
	// PublicMethod
	//=============================
	public void Init(ModelData modelData) {
		var canvas = GetComponent<Canvas> ();
		canvas.worldCamera = Camera.main;
		canvas.sortingOrder = 2;

        LoadData(modelData);
		
		// closeButton
		var closeButton = GetComponentFromName<Button> ("@Close", true);
        closeButton.onClick.AddListener(()=>{
            SEManager.Play("se102");
            // Destroying the popup object is how it closes.
            Destroy(gameObject);
        });
	}

	//=============================
	// PrivateMethod
	//=============================
	private void LoadData(ModelData modelData) {

        // The portrait appears later, when the asset callback runs.
        LoadIconTexture(modelData.IconAssetPath);
		
		UpdateRarity(modelData.Rarity, modelData.RarityMax, GetComponentFromName<RectTransform>("@Rarity",true).gameObject);

        GetComponentFromName<Text>("@Name", true).text = modelData.Name;
        GetComponentFromName<Text>("@Dress", true).text = modelData.Costume;
        GetComponentFromName<Text>("@HP", true).text = modelData.HP.ToString();
        GetComponentFromName<Text>("@SP", true).text = modelData.SP.ToString();
        GetComponentFromName<Text>("@ATK", true).text = modelData.Atk.ToString();
        GetComponentFromName<Text>("@DEF", true).text = modelData.Def.ToString();
        GetComponentFromName<Text>("@HIT", true).text = modelData.Hit.ToString();
        GetComponentFromName<Text>("@AVO", true).text = modelData.Avo.ToString();
        GetComponentFromName<Text>("@LUK", true).text = modelData.Luk.ToString();

        var skillData = new SkillData(modelData.CharacterSkillCN, 1);
        if (skillData != null) {
            GetComponentFromName<Text>("@SkillName", true).text = skillData.Name;
            GetComponentFromName<Text>("@SkillDetail", true).text = skillData.Detail;
        }
    }
    
    /// <summary>
    /// Icon貼る
    /// </summary>
    /// <param name="path"></param>
    /// <param name="rarity"></param>
    private void LoadIconTexture(string path, int rarity = 0) {
        
        AssetBundleManager.GetAssetAsync(path, (asset, error) => {
            // The popup may already be closed when the load completes.
            if(this == null) return;
			if(error) return;
   
            var rarityImage = GetComponentFromName<RawImage> ("@CharaImage", true);
            // An asset that is not a Texture leaves the image with a null texture.
            rarityImage.texture = asset as Texture;
        }, true);
	}

    /// <summary>
    /// RarityCountUp
    /// </summary>
    /// <param name="rarity"></param>
    /// <param name="rarityMax"></param>
    /// <param name="root"></param>
    private void UpdateRarity(int rarity, int rarityMax, GameObject root = null) {

        // When no root is given, the popup itself is searched.
        if (root == null) root = gameObject;

		//RarityのImage処理
		for(int i = 1; i <= 6 ; i++) {

            // Handles six rarity slots. Slot i is visible when rarityMax ≥ i and lit when rarity ≥
            // i, so rarity 3 with max 5 shows slots 1 to 5, lights 1 to 3, and hides slot 6.
            var rarityImage = GetComponentFromName<Image>($"@Rarity{i.ToString("d2")}", true);
            //表示のオンオフ
            rarityImage.gameObject.SetActive(rarityMax >= i);
            // The "on" mark is searched for under root's direct child with the slot's name, not
            // under the image found above.
            AppUtil.FindObjectFromName<Image>(root.transform.Find($"@Rarity{i.ToString("d2")}").gameObject, "on").gameObject.SetActive(rarity >= i);
		}
	}
}
