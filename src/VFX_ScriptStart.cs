using UnityEngine;

public class VFX_ScriptStart : MonoBehaviour
{
    public GameObject Vfx;

    /// <summary>
    /// Vfx must be assigned before this is called, because PlayVFX reads it straight away.
    /// </summary>
    public void ScriptStart()
    {
        VFXUtils.PlayVFX(Vfx);
    }
}
