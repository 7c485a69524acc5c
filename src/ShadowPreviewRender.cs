/*
 * While enabled, points the shadow renderer at the target with preview quality, and reverts to the
 * default target when disabled.
 */
using UnityEngine;
using System.Collections;

public class ShadowPreviewRender : MonoBehaviour 
{
    public Transform targetTransform;

    void OnEnable()
    {
        StartCoroutine("SetShadowInfo");
    }

    public IEnumerator SetShadowInfo()
    {
        // Waits one frame so the target's position is read after that frame's updates.
        yield return null;

        Singleton<ShadowRenderMgr>.Instance.SetTargetPosAndDLight( targetTransform.position, Singleton<LightRenderMgr>.Instance.DLightTransform, ShadowLOD.Preview);
    }
    void OnDisable()
    {
        Singleton<ShadowRenderMgr>.Instance.RevertDefaultTarget();
    }
}
