/*
 * Edits a sloped conveyor through its handle's scale, where z is the length and y is the height,
 * with the slope angle derived from them. The length, the height, both or neither can be locked,
 * and a locked value is captured when its lock is turned on. Each editor frame, LateUpdate either
 * reads the angle from the current shape or solves the free dimension from the typed angle. It
 * then pushes the angle, speed and end bump to the ControllerConveyorSlope.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PresetsConveyorSlope : MonoBehaviour
{
    public float speed;
    public bool haveEndBump;
    public float angle;
    public bool lockLenght = true;
    public bool lockHeight = false;

    ControllerConveyorSlope controller;
    private bool lockLenghtOld = false;
    private bool lockHeightOld = true;
    private float lockedHeight;
    private float lockedLenght;

    /// <summary>
    /// Runs its body once, when it finds the controller. The old-lock flags are synced here so the
    /// change checks in LateUpdate do not fire on the first frame.
    /// </summary>
    public void Init()
    {
        if (controller == null)
        {
            controller = gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerConveyorSlope>();
            speed = controller.speed;
            haveEndBump = controller.haveEndBump;
            angle = GetAngle();

            lockLenghtOld = lockLenght;
            lockHeightOld = lockHeight;

            if (lockLenght == true)
            {
                lockedLenght = transform.localScale.z;
            }
            if (lockHeight == true)
            {
                lockedHeight = transform.localScale.y;
            }
        }
    }

    void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        {
            Init();

            // A lock that switches on captures the current dimension, and a lock that switches off
            // only records the change.
            if (lockLenghtOld != lockLenght)
            {
                if (lockLenght == true)
                {
                    lockedLenght = transform.localScale.z;
                }
                lockLenghtOld = lockLenght;
            }

            if (lockHeightOld != lockHeight)
            {
                if (lockHeight == true)
                {
                    lockedHeight = transform.localScale.y;
                }
                lockHeightOld = lockHeight;
            }


            // With no locks the angle follows the shape. With both locks the scale is pinned and
            // the angle is re-read.
            if (lockHeight == false && lockLenght == false)
            {
                angle = GetAngle();
            }
            else if (lockHeight == true && lockLenght == true)
            {
                transform.localScale = new Vector3(transform.localScale.x, lockedHeight, lockedLenght);
                angle = GetAngle();
            }
            else if (lockHeight == true)
            {
                // With height locked, the typed angle, clamped to 1..89 degrees, sets the length.
                // With length locked, it sets the height.
                angle = Mathf.Clamp(angle, 1, 89);
                transform.localScale = new Vector3(transform.localScale.x, lockedHeight, transform.localScale.z);
                SeteazaUnghiPastrezaInaltimea(angle);
            }
            else if (lockLenght == true)
            {
                angle = Mathf.Clamp(angle, 1, 89);
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, lockedLenght);
                SeteazaUnghiPastreazaLungimea(angle);
            }

            controller.unghiRampa = angle;

            controller.speed = speed;
            controller.haveEndBump = haveEndBump;
        }
    }

    /// <summary>
    /// gama is the hypotenuse of l and (h - 2p), where p is floorHeight, and alfa = sqrt(gama² -
    /// p²). For l = 4, h = 4 and p = 1, gama ≈ 4.472 and alfa ≈ 4.359. The angles are then 26.57°
    /// and 12.92°, so the total is about 39.5°.
    /// </summary>
    public float GetAngle()
    {
        float platformHeight = ControllerGeneric.floorHeight;
        float l = transform.localScale.z;
        float h = transform.localScale.y;

        float gama = Mathf.Sqrt(l * l + ((h - 2 * platformHeight) * (h - 2 * platformHeight)));
        float alfa = Mathf.Sqrt(gama * gama - platformHeight * platformHeight);

        float unghi2 = Mathf.Acos(l / gama) * Mathf.Rad2Deg;
        float unghi1 = Mathf.Acos(alfa / gama) * Mathf.Rad2Deg;

        float totalAmgle = unghi2 + unghi1;

        return totalAmgle;
    }

    /// <summary>
    /// u = p / tan((180 - a) / 2), which equals p * tan(a / 2), and the new length is (h - p) /
    /// tan(a) + u. For p = 1, h = 4 and a = 45, u ≈ 0.414 and the length is about 3.414.
    /// </summary>
    public void SeteazaUnghiPastrezaInaltimea(float unghi)
    {
        float platformHeight = ControllerGeneric.floorHeight;
        float h = transform.localScale.y;
        float unghiCilindru = (180 - unghi) / 2;
        float u = platformHeight / Mathf.Tan(unghiCilindru * Mathf.Deg2Rad);
        float nl = ((h - platformHeight) / Mathf.Tan(unghi * Mathf.Deg2Rad)) + u;
        transform.localScale = new Vector3(transform.localScale.x, h, nl);
    }

    /// <summary>
    /// This is the inverse of the method above: new height = (l - u) * tan(a) + p. For l = 3.414, a
    /// = 45 and p = 1, the height comes back to 4.
    /// </summary>
    public void SeteazaUnghiPastreazaLungimea(float unghi)
    {
        float platformHeight = ControllerGeneric.floorHeight;
        float l = transform.localScale.z;
        float unghiCilindru = (180 - unghi) / 2;
        float u = platformHeight / Mathf.Tan(unghiCilindru * Mathf.Deg2Rad);
        float nh = (l - u) * Mathf.Tan(unghi * Mathf.Deg2Rad) + platformHeight;

        transform.localScale = new Vector3(transform.localScale.x, nh, l);
    }
}
