using UnityEngine;
using UnityEngine.Rendering;
 
/// <summary>
/// Blits the last image-effect result onto the camera target after image effects, for setups with
/// several cameras.
/// </summary>
[RequireComponent(typeof(Camera))]
public class MultiCameraImageEffectFix: MonoBehaviour
{
    private RenderTexture resultAfterImageEffects;
  
    void Awake()
    {
        CommandBuffer buffer = new CommandBuffer();
        buffer.name = "MultiCameraImageEffectFix";
        // The buffer captures the texture reference present at Awake, before OnRenderImage has
        // assigned anything.
        buffer.Blit(resultAfterImageEffects, BuiltinRenderTextureType.CameraTarget);
        GetComponent<Camera>().AddCommandBuffer(CameraEvent.AfterImageEffects, buffer);
    }
 
    /// <summary>
    /// Stores the source without writing dest, so nothing is copied to the destination here.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        resultAfterImageEffects = src;
    }
}
