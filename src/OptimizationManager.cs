/*
 * Replaces certain toon shaders on an object's materials with the shader of one assigned material
 * when the saved screen level is low. Awake stores the component in m_instance. Callers pass an
 * object to Optimization_Material, which checks LocalSaveDataManager.ConfigData.ScreenLevel and,
 * at 1 or below, walks every renderer under the object, inactive ones included.
 */
using UnityEngine;

public class OptimizationManager : MonoBehaviour
{
    /// <summary>
    /// Graphics levels, the same numbers as OptionScene's Low/Middle/High ScreenLevel.
    /// </summary>
    public enum OPTIMIZATION
    {
        VERY_LOW = 1,
        LOW = 2,
        NORMAL = 3,
    }

    public static OptimizationManager m_instance = null;
    public Material m_materialToonColor_DoubleShadeWithFeather;

    public static void Optimization_Material(GameObject obj)
    {
        if (m_instance == null)
            return;

        // Precondition: LocalSaveDataManager's config store must exist, because ConfigData is null
        // until that manager's Start has run.
        int ScreenLevel = LocalSaveDataManager.ConfigData.ScreenLevel;
        // With the config default of 2 nothing changes; only a stored level of 1 or less triggers
        // the swap.
        if (ScreenLevel <= 1)
            m_instance._Optimization_Material(obj);
    }

    private void _Optimization_Material(GameObject obj)
    {
        var rendererObjs = obj.transform.GetComponentsInChildren<Renderer>(true);
        foreach (var r in rendererObjs)
        {
            // Renderer.materials returns per-renderer material instances, so the swap affects this
            // object's renderers and not the shared materials.
            foreach (var m in r.materials)
            {
                if (m.shader.name == "UnityChanToonShader/Toon_DoubleShadeWithFeather")
                {
                    m.shader = m_materialToonColor_DoubleShadeWithFeather.shader;
                    // After the swap, the base texture is copied from _BaseMap into _MainTex.
                    m.SetTexture("_MainTex", m.GetTexture("_BaseMap"));
                }
                else if (m.shader.name == "UnityChanToonShader/Mobile/Toon_DoubleShadeWithFeather")
                {
                    m.shader = m_materialToonColor_DoubleShadeWithFeather.shader;
                    m.SetTexture("_MainTex", m.GetTexture("_BaseMap"));
                }
                else if (m.shader.name == "UnityChanToonShader/NoOutline/ToonColor_DoubleShadeWithFeather")
                {
                    m.shader = m_materialToonColor_DoubleShadeWithFeather.shader;
                    m.SetTexture("_MainTex", m.GetTexture("_BaseMap"));
                }
                else
                {
                    // Materials with any other shader are left as they are and only logged.
                    Debug.Log("***name:" + r.name);
                    Debug.Log("***Optimization_Material Shader:" + m.shader.name);
                }
            }
        }
    }

    private void Awake()
    {
        // A later instance overwrites m_instance, unlike the duplicate checks in the other
        // managers.
        OptimizationManager.m_instance = this;
    }
}
