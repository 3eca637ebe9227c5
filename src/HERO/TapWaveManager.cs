/*
 * Plays a tap effect wherever the left mouse button goes down. Update creates the TapEfect prefab
 * under this object on the first press, then on each press moves it to the pointer and restarts
 * its animation.
 */
using UnityEngine;
using UnityEngine.UI;

namespace HERO
{
public class TapWaveManager : UIBase
{
    private void Awake()
    {
        m_instance = this;
    }

    private void Start()
    {
    
    }

    private void Update()
    {
        if(Input.GetMouseButtonDown(0))
        {
            if(m_effect_animation == null)
            {
                GameObject temp = this.InstantiatePrefab(this.gameObject, "TapEfect");
                m_effect_animation = temp.GetComponent<Animation>();
            }

			m_effect_animation.transform.position = RectTransformUtility.WorldToScreenPoint(null, Input.mousePosition);

            // Stopping before playing restarts the effect from its beginning when taps come
            // quickly.
            m_effect_animation.Stop();
            m_effect_animation.Play();
        }
    }

    static private TapWaveManager m_instance;

    private Animation m_effect_animation;
}
}
