using UnityEngine;

namespace calvadorGame.Utils
{
    public static class ShaderTools
    {
        /// <summary>
        /// Sets the material's shader to the one found by that name.
        /// </summary>
        public static void SpecifyShader(Material mat, string shaderName)
        {
            mat.shader = Shader.Find(shaderName);
        }
    }
}
