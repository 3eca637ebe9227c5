/*
 * Declares a UIBase component that adds no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateBannerScroll : UIBase
{

}
