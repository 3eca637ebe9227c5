/*
 * Each frame, places a UI marker over the local player's current target, or switches to an edge
 * arrow pointing toward the target when it is off screen or behind the camera. The target's world
 * point is projected to viewport space by the stage camera, pushed to the screen edge if needed,
 * and then converted back to world space through the UI camera.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class TargetMarker : UIBase
{
    public GameObject RootObject;
    public GameObject MarkObject;
    public GameObject ArrowObject;

    // Update is called once per frame
    void Update()
    {
        if (RootObject == null)
        {
            return;
        }

        SyncData_Character myChara = PhotonView_Character.PlayerCharacter;
        if (myChara == null)
        {
            return;
        }

        StageCharacter fromC = myChara.StageCharacter;
        if (fromC == null)
        {
            return;
        }
        if (fromC.TargetCharacterSync == null)
        {
            RootObject.SetActive(false);
            return;
        }
        if (fromC.TargetCharacterSync.StageCharacter == null)
        {
            RootObject.SetActive(false);
            return;
        }

        Vector3 toWP = fromC.TargetCharacterSync.CharacterController.LookAtCenter.position;
        Vector3 toVP = StageCameraManager.Camera.WorldToViewportPoint(toWP);

        if (ViewportPointScreenIn(toVP) == false)
        {
            MarkObject.gameObject.SetActive(false);
            ArrowObject.gameObject.SetActive(true);

            // Recentres the viewport point to the range -1..1 on both axes, so x = 1.5 becomes 2 *
            // (1.5 - 0.5) = 2.
            float x = 2f * (toVP.x - 0.5f);
            float y = 2f * (toVP.y - 0.5f);

            var v0 = new Vector2(x, y);
            // A point behind the camera projects mirrored, so the direction is flipped to point
            // toward the target.
            if (toVP.z < 0)
            {
                v0 *= -1f;
            }

            var vlen = 0f;
            // Dividing by the larger component puts the point on the square border, so (2, 0.5)
            // becomes (1, 0.25).
            if (Mathf.Abs(v0.x) > Mathf.Abs(v0.y))
            {
                vlen = 1f / Mathf.Abs(v0.x);
            }
            else
            {
                vlen = 1f / Mathf.Abs(v0.y);
            }

            v0 *= vlen;

            // The vertical range is limited to -0.7..0.9, which keeps the arrow away from the top
            // and bottom of the screen.
            if (v0.y > 0.9f)
            {
                v0.y = 0.9f;
            }
            else if (v0.y < -0.7f)
            {
                v0.y = -0.7f;
            }

            toVP.x = 0.5f * v0.x + 0.5f;
            toVP.y = 0.5f * v0.y + 0.5f;

            // Atan2(x, y) measures the angle from straight up, and it is negated because a
            // positive z rotation in Unity turns counter-clockwise.
            ArrowObject.transform.rotation = Quaternion.Euler(0, 0, -(Mathf.Atan2(v0.x, v0.y) * Mathf.Rad2Deg));

        }
        else
        {
            MarkObject.gameObject.SetActive(true);
            ArrowObject.gameObject.SetActive(false);
        }

        // Both branches share this mapping. The z handed to the UI camera is still the target's
        // depth from the stage camera.
        Vector3 toSP = StageUIManager.UICamera.ViewportToWorldPoint(toVP);
        RootObject.transform.position = toSP;
        RootObject.gameObject.SetActive(true);
    }

    /// <summary>
    /// A point counts as on screen only within 0..1 on x and y and not behind the camera (z below
    /// zero). Points exactly on an edge count as inside.
    /// </summary>
    private bool ViewportPointScreenIn(Vector3 viewportPoint)
    {
        if (viewportPoint.x < 0f)
        {
            return false;
        }

        if (viewportPoint.x > 1f)
        {
            return false;
        }

        if (viewportPoint.y < 0f)
        {
            return false;
        }

        if (viewportPoint.y > 1f)
        {
            return false;
        }

        if (viewportPoint.z < 0f)
        {
            return false;
        }

        return true;
    }

    public void UpdateTarget(Vector3 pos)
    {
        GetComponentFromName<Image>("@TargetImage", true).gameObject.SetActive(true);
        // Converts the world point to screen pixels through the stage camera and assigns those
        // pixels directly to the image's position.
        GetComponentFromName<Image>("@TargetImage", true).transform.position = RectTransformUtility.WorldToScreenPoint(StageCameraManager.Camera, pos);
    }
}
