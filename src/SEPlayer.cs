/*
 * Plays SEName at this object's position after DelayFrame thirtieths of a second, e.g. 15 gives
 * 0.5 s.
 */
using UnityEngine;


public class SEPlayer : MonoBehaviour
{
    public string SEName;
    public int DelayFrame = 0;

    private void Awake()
    {
    }
    private void Start()
    {
        Invoke("Play", (float)DelayFrame / 30.0f);
    }
    private void Play()
    {
        SEManager.Play(SEName, transform.position);
    }
}
