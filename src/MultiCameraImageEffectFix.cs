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
    private CommandBuffer buffer;
  
    void Awake()
    {
        buffer = new CommandBuffer();
        buffer.name = "MultiCameraImageEffectFix";
        buffer.Blit(resultAfterImageEffects, BuiltinRenderTextureType.CameraTarget);
        GetComponent<Camera>().AddCommandBuffer(CameraEvent.AfterImageEffects, buffer);
    }
 
    /// <summary>
    /// Stores the source without writing dest and records it as the buffer's blit source, so the
    /// buffer copies this frame's result to the camera target.
    /// </summary>
    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        resultAfterImageEffects = src;
        buffer.Clear();
        buffer.Blit(resultAfterImageEffects, BuiltinRenderTextureType.CameraTarget);
    }
}
