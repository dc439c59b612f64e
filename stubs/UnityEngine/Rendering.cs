// Plain stand-in for Unity's UnityEngine.Rendering command buffers, written from what the game's
// scripts call: a buffer only records its blits and can clear them.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public enum CameraEvent { AfterImageEffects }

    public enum BuiltinRenderTextureType { CameraTarget }

    public class CommandBuffer
    {
        public string name;
        public List<KeyValuePair<RenderTexture, BuiltinRenderTextureType>> blits = new List<KeyValuePair<RenderTexture, BuiltinRenderTextureType>>();

        public void Blit(RenderTexture source, BuiltinRenderTextureType destination)
        {
            blits.Add(new KeyValuePair<RenderTexture, BuiltinRenderTextureType>(source, destination));
        }

        public void Clear()
        {
            blits.Clear();
        }
    }
}
