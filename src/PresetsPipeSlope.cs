using UnityEngine;

// Inspector preset on a pipe slope's handle: PresetsPipeCorner with the slope's geometry, that of
// PresetsConveyorSlope with the pipe width as thickness.
[ExecuteInEditMode]
public class PresetsPipeSlope : PresetsPipeCorner
{
    public override float GetAngle()
    {
        Vector3 s = transform.localScale;
        float gama = Mathf.Sqrt(s.z * s.z + (s.y - 2 * s.x) * (s.y - 2 * s.x));
        return (Mathf.Acos(s.z / gama) + Mathf.Asin(s.x / gama)) * Mathf.Rad2Deg;
    }

    protected override float LengthForAngle(float w, float h, float a)
    {
        return (h - w) / Mathf.Tan(a * Mathf.Deg2Rad) + w * Mathf.Tan(a * 0.5f * Mathf.Deg2Rad);
    }

    protected override float HeightForAngle(float w, float l, float a)
    {
        return (l - w * Mathf.Tan(a * 0.5f * Mathf.Deg2Rad)) * Mathf.Tan(a * Mathf.Deg2Rad) + w;
    }

    protected override void SetRampAngle(float a)
    {
        gameObject.GetComponent<RemoteControl>().controller.GetComponent<ControllerPipeSlope>().unghiRampa = a;
    }
}
