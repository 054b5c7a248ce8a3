/*
 * Repairs material shader bindings across a loaded scene. FixShadersScene walks every Renderer and
 * Terrain and passes each material to FixeMaterial with a fallback shader: the legacy particle
 * shader for particle renderers, HDRP Lit for other renderers, and HDRP TerrainLit for terrains.
 * FixeMaterial rebinds a material to the shader currently found under its name, then resets the
 * render queue and reruns the matching HDRP keyword and pass setup. The shader properties cache
 * their Shader.Find results in static fields.
 */
using ShaderUtils.Rendering.HighDefinition;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ShaderFixer : MonoBehaviour
{
    /// <summary>
    /// Static caches shared by all callers; each getter calls Shader.Find again while its field
    /// compares equal to null.
    /// </summary>
    private static Shader _litShader;
    private static Shader _decalShader;
    private static Shader _terrainShader;
    private static Shader _particleShader;

    public static Shader litShader
    {
        get
        {
            if (_litShader == null)
            {
                _litShader = Shader.Find("HDRP/Lit");
            }
            return _litShader;
        }
    }
    public static Shader decalShader
    {
        get
        {
            if (_decalShader == null)
            {
                _decalShader = Shader.Find("HDRP/Decal");
            }
            return _decalShader;
        }
    }
    public static Shader terrainShader
    {
        get
        {
            if (_terrainShader == null)
            {
                _terrainShader = Shader.Find("HDRP/TerrainLit");
            }
            return _terrainShader;
        }
    }

    public static Shader particleShader
    {
        get
        {
            if (_particleShader == null)
            {
                _particleShader = Shader.Find("Legacy Shaders/Particles/Alpha Blended");
            }
            return _particleShader;
        }
    }

    /// <summary>
    /// Edits the material in place and returns the same instance, or null when mat is null.
    /// </summary>
    public static Material FixeMaterial(Material mat, Shader defaultShader)
    {
        if (defaultShader == null)
        {
            defaultShader = litShader;
        }
        Debug.Log("Fixing Material " + mat?.name + ", " + mat?.shader?.name);
        if (mat == null)
        {
            Debug.Log("Material is null");
            return null;
        }
        else if (mat.shader == null)
        {
            Debug.Log("Shader null setting default shader: " + defaultShader);
            mat.shader = defaultShader;
        }
        else
        {
            string shaderName = mat.shader.name;
            Shader s = Shader.Find(mat.shader.name);

            // A name such as "HDRenderPipeline/Lit" is retried as "HDRP/Lit".
            if (s == null && mat.shader.name.Contains("HDRenderPipeline"))
            {
                shaderName = shaderName.Replace("HDRenderPipeline", "HDRP");
                s = Shader.Find(shaderName);
            }
            if (s != null)
            {
                if (mat.shader != s)
                {
                    Debug.Log("Updated shader (" + mat.shader + " -> " + s.name + ") on " + mat);
                    mat.shader = s;
                }
                else if (mat.shaderKeywords.Where(k => mat.IsKeywordEnabled(k)).Count() > 3)
                {
                    Debug.LogWarning("Material seems alright: " + mat.name);
                    return mat;
                }
            }
            else
            {
                // Shader names that cannot be found get no render queue or keyword setup.
                Debug.Log("Can't find Shader with name " + shaderName + ", Leaving shader as is");
                return mat;
            }

        }


        // Reached when the shader was null, was replaced, or matched but had few enabled keywords.
        HDShaderGUI.ResetMaterialCustomRenderQueue(mat);
        // Shaders not listed here only get the render queue reset.
        switch (mat.shader.name)
        {
            case "HDRP/Lit":
                LitGUI.SetupMaterialKeywordsAndPass(mat);
                break;
            case "HDRP/Unlit":
                UnlitGUI.SetupUnlitMaterialKeywordsAndPass(mat);
                break;
            case "HDRP/LayeredLit":
                LayeredLitGUI.SetupMaterialKeywordsAndPass(mat);
                break;
            case "HDRP/TerrainLit":
                TerrainLitGUI.SetupMaterialKeywordsAndPass(mat);
                break;
            case "HDRP/Decal":
                DecalUI.SetupMaterialKeywordsAndPass(mat);
                break;
            default:
                break;
        }

        return mat;
    }

    public static IEnumerator FixShadersScene()
    {
        float lastTime = Time.realtimeSinceStartup;
        foreach (Renderer r in FindObjectsOfType<Renderer>())
        {
            // Yields a frame once more than about 1/15 second of real time has passed, so a large
            // scene is spread over several frames.
            if (Time.realtimeSinceStartup - lastTime > 0.0666666667f)
            {
                yield return null;
                lastTime = Time.realtimeSinceStartup;
            }            
            // Renderers in the DontDestroyOnLoad scene are skipped.
            if (r.gameObject.scene.name == "DontDestroyOnLoad")
            {
                continue;
            }
            Material[] mats = r.sharedMaterials;
            Shader defaultShader = r is ParticleSystemRenderer ? particleShader : litShader;

            for (int i = 0; i < mats.Length; i++)
            {
                mats[i] = FixeMaterial(mats[i], defaultShader);
            }

            // The array is assigned back because changes to the array returned by sharedMaterials
            // do not reach the renderer.
            r.sharedMaterials = mats;
        }

        foreach (Terrain t in FindObjectsOfType<Terrain>())
        {
            if (Time.realtimeSinceStartup - lastTime > 0.0666666667f)
            {
                yield return null;
                lastTime = Time.realtimeSinceStartup;
            }

            // A null template stays null, since FixeMaterial returns null for it.
            t.materialTemplate = FixeMaterial(t.materialTemplate, terrainShader);
        }
    }

}
