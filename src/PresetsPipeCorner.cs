using UnityEngine;

// Inspector preset on a pipe corner's handle, as PresetsConveyorSlope: it links the ramp angle to
// the handle's Y scale (height) and Z scale (length), holding whichever is locked, and writes the
// angle to the controller's unghiRampa. PresetsPipeSlope changes only the geometry.
[ExecuteInEditMode]
public class PresetsPipeCorner : MonoBehaviour
{
    public float angle;
    public bool lockLenght = true;
    public bool lockHeight = false;

    private bool initialized;
    private bool lockLenghtOld;
    private bool lockHeightOld;
    private float lockedHeight;
    private float lockedLenght;

    // Protected so that it is found on PresetsPipeSlope too.
    protected void LateUpdate()
    {
        if (!Application.isEditor || Application.isPlaying)
        {
            return;
        }

        Vector3 s = transform.localScale;
        if (!initialized)
        {
            initialized = true;
            angle = GetAngle();
            lockLenghtOld = !lockLenght;
            lockHeightOld = !lockHeight;
        }
        if (lockLenghtOld != lockLenght)
        {
            lockedLenght = s.z;
            lockLenghtOld = lockLenght;
        }
        if (lockHeightOld != lockHeight)
        {
            lockedHeight = s.y;
            lockHeightOld = lockHeight;
        }

        // Free: the angle follows the scale. Both locked: the scale is held. One locked: the
        // angle, kept within 1..89 degrees, sets the other dimension.
        if (lockHeight && lockLenght)
        {
            transform.localScale = new Vector3(s.x, lockedHeight, lockedLenght);
        }
        else if (lockHeight)
        {
            angle = Mathf.Clamp(angle, 1, 89);
            transform.localScale = new Vector3(s.x, lockedHeight, LengthForAngle(s.x, lockedHeight, angle));
        }
        else if (lockLenght)
        {
            angle = Mathf.Clamp(angle, 1, 89);
            transform.localScale = new Vector3(s.x, HeightForAngle(s.x, lockedLenght, angle), lockedLenght);
        }
        if (!(lockHeight ^ lockLenght))
        {
            angle = GetAngle();
        }

        SetRampAngle(angle);
    }

    public virtual float GetAngle()
    {
        Vector3 s = transform.localScale;
        return Mathf.Atan2(s.y - s.x, s.z - s.x) * Mathf.Rad2Deg;
    }

    // The corner's middle box runs between the inner corners, one width in from each end.
    protected virtual float LengthForAngle(float w, float h, float a)
    {
        return w + (h - w) / Mathf.Tan(a * Mathf.Deg2Rad);
    }

    protected virtual float HeightForAngle(float w, float l, float a)
    {
        return w + (l - w) * Mathf.Tan(a * Mathf.Deg2Rad);
    }

    protected virtual void SetRampAngle(float a)
    {
        gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerPipeCorner>().unghiRampa = a;
    }
}
