/*
 * Tests the rendering components against the engine test host: shader repair of scene materials,
 * light probe caching and lightmap copying, variant and decal selection, per-object material
 * blocks, camera helpers built on Cinemachine, and the outline manager. Each test builds objects
 * with the EngineTest helpers Add and Frames. It drives a component directly, or fires its private
 * Unity callbacks through reflection, then asserts on the materials, renderers or transforms that
 * result. The constructor registers four shader instances, and the fixer tests use Assert.Same
 * against those exact instances.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Cinemachine;
using EPOOutline;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using Xunit;

namespace Game.Tests
{
    public class RenderingTests : EngineTest
    {
        // ShaderFixer caches the shaders it finds.
        static readonly Shader Lit = new Shader("HDRP/Lit"), Unlit = new Shader("HDRP/Unlit"), TerrainLit = new Shader("HDRP/TerrainLit"), Particle = new Shader("Legacy Shaders/Particles/Alpha Blended");

        /// <summary>
        /// xUnit creates a new instance for every test, so the shaders are registered again before
        /// each one. Registering these exact objects lets Assert.Same prove that the fixer chose
        /// the registered shader and not some other shader with the same name.
        /// </summary>
        public RenderingTests()
        {
            foreach (var s in new[] { Lit, Unlit, TerrainLit, Particle })
            {
                Shader.Add(s);
            }
        }

        /// <summary>
        /// Fires Unity messages such as OnValidate, which are non-public and take no arguments. If
        /// the name matches no method, GetMethod returns null and the Invoke call throws a
        /// NullReferenceException.
        /// </summary>
        static void Call(object o, string method) => o.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        /// <summary>
        /// A null shader stands for a material whose shader is missing. The optional float toggle
        /// is set to 1, and the tests expect the fixer to turn that toggle into a keyword.
        /// </summary>
        static Material Mat(Shader shader, string flag = null)
        {
            var m = new Material(shader);
            if (flag != null)
            {
                m.SetFloat(flag, 1f);
            }
            return m;
        }

        /// <summary>
        /// Reads the renderer's property block, so checks see the values written per object and not
        /// values in the shared material.
        /// </summary>
        static MaterialPropertyBlock Block(Component c)
        {
            var b = new MaterialPropertyBlock();
            c.GetComponent<Renderer>().GetPropertyBlock(b);
            return b;
        }

        /// <summary>
        /// Each object is named V0, V1 and so on, and carries both a renderer and a DecalProjector.
        /// The renderer, the projector and the active flag all start at the same value, so a later
        /// change shows which items a component switched.
        /// </summary>
        static GameObject[] Objects(int n, bool on) => Enumerable.Range(0, n).Select(i =>
        {
            var r = Add<MeshRenderer>("V" + i);
            r.enabled = on;
            r.gameObject.AddComponent<DecalProjector>().enabled = on;
            r.gameObject.SetActive(on);
            return r.gameObject;
        }).ToArray();

        [Fact]
        public void FixShadersSceneFixesRenderersAndTerrainsButNotPersistentOnes()
        {
            // This shader has the Lit name but is not the registered instance. The test expects
            // the fixer to swap in the registered Lit and to derive keywords from the cutoff
            // toggle and the normal map texture.
            var bundled = Mat(new Shader("HDRP/Lit"), "_AlphaCutoffEnable");
            bundled.SetTexture("_NormalMap", new Texture2D(1, 1));
            var mesh = Add<MeshRenderer>();
            // The null second slot must still be null after fixing.
            mesh.sharedMaterials = new[] { bundled, null };
            var particles = Add<ParticleSystemRenderer>();
            particles.sharedMaterial = Mat(null);
            var kept = Mat(null);
            Add<MeshRenderer>("Kept").sharedMaterial = kept;
            // The Kept object is moved out of the scene by DontDestroyOnLoad. Its material is
            // expected to keep its null shader.
            Object.DontDestroyOnLoad(GameObject.Find("Kept"));
            var terrain = Add<Terrain>();
            terrain.materialTemplate = Mat(null, "_EnableHeightBlend");

            // No frames are stepped before the asserts. The test therefore expects every fix to be
            // done by the time StartCoroutine returns, that is, before the coroutine's first
            // yield.
            Add<ShaderFixer>().StartCoroutine(ShaderFixer.FixShadersScene());
            Assert.Same(Lit, bundled.shader);
            Assert.True(bundled.IsKeywordEnabled("_ALPHATEST_ON") && bundled.IsKeywordEnabled("_NORMALMAP"));
            // 2450 is the queue expected for an alpha-tested opaque material.
            Assert.Equal(2450, bundled.renderQueue);
            Assert.Null(mesh.sharedMaterials[1]);
            Assert.Same(Particle, particles.sharedMaterial.shader);
            Assert.Null(kept.shader);
            Assert.Same(TerrainLit, terrain.materialTemplate.shader);
            Assert.True(terrain.materialTemplate.IsKeywordEnabled("_TERRAIN_BLEND_HEIGHT"));
        }

        [Fact]
        public void FixeMaterialRenamesKeepsMissingDefaultsNullSkipsSetUp()
        {
            // The legacy HDRenderPipeline/Unlit name should map to the registered HDRP/Unlit.
            // Setting _SurfaceType to 1 marks the surface as transparent, which gives the
            // transparent keyword and queue 3000. The same material instance is returned, so the
            // fix happens in place.
            var old = Mat(new Shader("HDRenderPipeline/Unlit"), "_SurfaceType");
            Assert.Same(old, ShaderFixer.FixeMaterial(old, null));
            Assert.Same(Unlit, old.shader);
            Assert.True(old.IsKeywordEnabled("_SURFACE_TYPE_TRANSPARENT"));
            Assert.Equal(3000, old.renderQueue);

            var water = new Shader("Custom/Water");
            // The Custom/Water shader has no mapping. The shader is kept, setup is skipped, so
            // there are no keywords, and the queue stays at the default 2000.
            var missing = Mat(water, "_SurfaceType");
            ShaderFixer.FixeMaterial(missing, null);
            Assert.Same(water, missing.shader);
            Assert.Empty(missing.shaderKeywords);
            Assert.Equal(2000, missing.renderQueue);

            // With no shader on the material and no shader passed in, the expected default is Lit,
            // and setup still runs.
            var none = Mat(null, "_AlphaCutoffEnable");
            ShaderFixer.FixeMaterial(none, null);
            Assert.Same(Lit, none.shader);
            Assert.True(none.IsKeywordEnabled("_ALPHATEST_ON"));

            // A Lit material that already has four keywords is left as it is, while one with three
            // gets set up. This pins the cutoff between three and four existing keywords.
            foreach (int n in new[] { 4, 3 })
            {
                var m = Mat(Lit, "_AlphaCutoffEnable");
                m.shaderKeywords = new[] { "A", "B", "C", "D" }.Take(n).ToArray();
                ShaderFixer.FixeMaterial(m, null);
                Assert.Equal(n == 3, m.IsKeywordEnabled("_ALPHATEST_ON"));
            }
            // A null material returns null even when a shader is given.
            Assert.Null(ShaderFixer.FixeMaterial(null, Lit));
        }

        /// <summary>
        /// Sets all 27 coefficients: the row is i / 9 and the column is i % 9, and each value is v
        /// plus the flat index. For example, Probe(100)[2, 8] is 100 + 26 = 126, so every probe and
        /// coefficient is distinct.
        /// </summary>
        static SphericalHarmonicsL2 Probe(float v)
        {
            var sh = new SphericalHarmonicsL2();
            for (int i = 0; i < 27; i++)
            {
                sh[i / 9, i % 9] = v + i;
            }
            return sh;
        }

        [Fact]
        public void LightingDataRestoresProbesCopiesLightmapsSetsShadowCasters()
        {
            // The probes are cached, then overwritten with -50 values, then restored. The expected
            // 0, 26 and 126 are the first and last coefficients of Probe(0) and the last
            // coefficient of Probe(100), so they can only come from the cached copy.
            LightmapSettings.lightProbes.bakedProbes = new[] { Probe(0f), Probe(100f) };
            var cache = Add<CachedLightProbes>();
            cache.GetBakedLightProbes();
            LightmapSettings.lightProbes.bakedProbes = new[] { Probe(-50f), Probe(-50f) };
            cache.RestoreBakedLightProbes();
            var p = LightmapSettings.lightProbes.bakedProbes;
            Assert.Equal(new[] { 0f, 26f, 126f }, new[] { p[0][0, 0], p[0][2, 8], p[1][2, 8] });

            var source = Add<MeshRenderer>();
            source.lightmapIndex = 3;
            source.lightmapScaleOffset = new Vector4(0.5f, 0.5f, 0.25f, 0f);
            var lod = Add<MeshRenderer>("LOD1");
            // The LOD renderer has no lightmap of its own. SetupRenderer is expected to copy the
            // source's index and scale-offset onto it.
            var project = lod.gameObject.AddComponent<ProjectLODLightmaps>();
            project.m_Renderer = source;
            project.SetupRenderer();
            Assert.Equal((3, source.lightmapScaleOffset), (lod.lightmapIndex, lod.lightmapScaleOffset));

            var baking = Add<SetShadowObjectForBaking>();
            baking._ArrayGO = Objects(2, true);
            var shadow = Add<MeshRenderer>("Shadow");
            baking._ShadowGO = shadow.gameObject;
            // Running fake first and then real, on the same objects, checks that a second
            // OnValidate undoes the first. With fake on, the array casts no shadows and the shadow
            // object is enabled and shadows-only. With fake off, the array casts shadows and the
            // shadow object is disabled.
            foreach (bool fake in new[] { true, false })
            {
                baking._ShadowFake = fake;
                Call(baking, "OnValidate");
                Assert.All(baking._ArrayGO, g => Assert.Equal(fake ? ShadowCastingMode.Off : ShadowCastingMode.On, g.GetComponent<Renderer>().shadowCastingMode));
                Assert.Equal((fake ? ShadowCastingMode.ShadowsOnly : ShadowCastingMode.Off, fake), (shadow.shadowCastingMode, shadow.enabled));
            }
        }

        [Fact]
        public void EmptyProbeCacheLeavesSceneProbes()
        {
            LightmapSettings.lightProbes.bakedProbes = new[] { Probe(7f) };
            var logs = new List<LogType>();
            // Every log type is collected, so an empty list means restoring from an empty cache
            // logs no error or warning of any kind.
            Application.logMessageReceived += (c, s, t) => logs.Add(t);
            var cache = Add<CachedLightProbes>();
            cache.bakedLightProbes = new SerializableSphericalHarmonicsL2[0];
            cache.RestoreBakedLightProbes();
            Assert.Equal(7f, LightmapSettings.lightProbes.bakedProbes[0][0, 0]);
            Assert.Empty(logs);
        }

        [Fact]
        public void VariantsAndDecalsShowChosenOnStartAndVisibleDecalsAreCounted()
        {
            var quixel = Add<QuixelVariation>();
            quixel._ArrayGameObjects = Objects(3, false);
            // _Number_Item and _Number_Decal count from 1: 2 keeps only the second object active,
            // and 3 enables only the third renderer.
            quixel._Number_Item = 2;
            var decal = Add<DecalScript>();
            decal._ArrayGameObjects = Objects(3, false);
            decal._Number_Decal = 3;
            var projector = Add<DecalScript_Projector>();
            projector._use_decalProjector = true;
            projector._drawDistance = 50f;
            projector._DecalsGameObjects = Objects(2, false);
            projector._Number_Decal = 2;
            // The projector size is expected to come from the x and y scale with a fixed depth of
            // 0.1, so a scale of (2, 1, 5) gives (2, 1, 0.1). The z scale does not reach the size.
            projector.transform.localScale = new Vector3(2f, 1f, 5f);

            Add<Camera>("Main").tag = "MainCamera";
            var count = Add<DebugDecals>();
            // Of the five objects named Decal, only the enabled, tagged ones at z = 5 and z = 8
            // are expected to count. The one behind the camera, the disabled one and the untagged
            // one are excluded, which gives a quantity of 2.
            foreach (var (z, on, tag) in new[] { (5f, true, "Decal"), (8f, true, "Decal"), (-5f, true, "Decal"), (5f, false, "Decal"), (5f, true, "Untagged") })
            {
                var r = Add<MeshRenderer>("Decal");
                r.tag = tag;
                r.enabled = on;
                r.transform.position = new Vector3(0f, 0f, z);
            }
            // Two frames let the components' start-up code and per-frame code run before the
            // checks.
            Frames(2);
            Assert.Equal(new[] { false, true, false }, quixel._ArrayGameObjects.Select(g => g.activeSelf));
            Assert.Equal(new[] { false, false, true }, decal._ArrayGameObjects.Select(g => g.GetComponent<Renderer>().enabled));
            var chosen = projector._DecalsGameObjects[1].GetComponent<DecalProjector>();
            Assert.True(chosen.enabled && chosen.drawDistance == 50f);
            Assert.Equal(new Vector3(2f, 1f, 0.1f), chosen.size);
            Assert.Equal("Decals quantity = 2", typeof(DebugDecals).GetField("logStr", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(count));
        }

        [Fact]
        public void EditorValidationShowsTheChosenVariantAlone()
        {
            var quixel = Add<QuixelVariation>();
            quixel._ArrayGameObjects = Objects(3, true);
            // _Number_Item is left unset, and validation is expected to keep only the first object
            // active.
            Call(quixel, "OnValidate");
            Assert.Equal(new[] { true, false, false }, quixel._ArrayGameObjects.Select(g => g.activeSelf));

            var decal = Add<DecalScript>();
            decal._ArrayGameObjects = Objects(3, true);
            decal._Number_Decal = 2;
            Call(decal, "OnValidate");
            Assert.Equal(new[] { false, true, false }, decal._ArrayGameObjects.Select(g => g.GetComponent<Renderer>().enabled));

            var projector = Add<DecalScript_Projector>();
            projector._ArrayGameObjects = Objects(2, true);
            projector._DecalsGameObjects = Objects(2, true);
            projector._Number_Decal = 2;
            // With _usePC off, only the chosen plain renderer is expected to be shown, and every
            // projector is disabled.
            projector._usePC = false;
            Call(projector, "OnValidate");
            Assert.Equal(new[] { false, true }, projector._ArrayGameObjects.Select(g => g.GetComponent<Renderer>().enabled));
            Assert.All(projector._DecalsGameObjects, g => Assert.False(g.GetComponent<DecalProjector>().enabled));
        }

        /// <summary>
        /// The object stays inactive while the private baseColor is set by reflection. Awake and
        /// OnEnable then see the colour when the object is activated.
        /// </summary>
        static T Colored<T>(Color color) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.AddComponent<MeshRenderer>();
            var c = go.AddComponent<T>();
            typeof(T).GetField("baseColor", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(c, color);
            go.SetActive(true);
            return c;
        }

        [Fact]
        public void PerObjectColoursAndFlagWavesFillEachBlock()
        {
            var red = Colored<PerObjectMaterialProperties>(Color.red);
            var blue = Colored<PerObjectMaterialProperties>(Color.blue);
            var green = Colored<PerObjectMaterialPropertiesLit>(Color.green);
            // Each object gets its own colour in its own block, even though both use the same
            // component type. The lit variant is expected to write _UnlitColor instead.
            Assert.Equal(new[] { Color.red, Color.blue }, new[] { red, blue }.Select(c => Block(c).GetColor("Color_14257CDD")));
            Assert.Equal(Color.green, Block(green).GetColor("_UnlitColor"));

            var flag = Add<SkinnedMeshRenderer>("Flag");
            var data = flag.gameObject.AddComponent<FlagData>();
            data.offsetFrequency = 3f;
            Frames(20);
            // The expected weights are recomputed from the current Time.time: 0.7 and 0.4 times
            // Perlin noise, with the second sample offset by 5. For example, noise values of 0.5
            // and 0.6 give weights of 35 and 24 and a _blendValue of 0.35, the larger fraction.
            float f1 = 0.7f * Mathf.PerlinNoise(Time.time, 0f), f2 = 0.4f * Mathf.PerlinNoise(Time.time + 5f, 0f);
            Assert.Equal((f1 * 100f, f2 * 100f), (flag.GetBlendShapeWeight(0), flag.GetBlendShapeWeight(1)));
            Assert.Equal(Mathf.Max(f1, f2), Block(flag).GetFloat("_blendValue"));
            Assert.Equal(3f, Block(flag).GetFloat("_offsetFrequency"));
            data.offsetFrequency = 2f;
            // OnValidate is expected to push the edited frequency into the block without waiting
            // for a frame.
            Call(data, "OnValidate");
            Assert.Equal(2f, Block(flag).GetFloat("_offsetFrequency"));
        }

        /// <summary>
        /// The MainCamera tag is what makes Camera.main return this camera.
        /// </summary>
        static Camera MainCamera(Quaternion rotation, float fov)
        {
            var cam = Add<Camera>("Main");
            cam.tag = "MainCamera";
            cam.transform.rotation = rotation;
            cam.fieldOfView = fov;
            return cam;
        }

        [Fact]
        public void FallbackCameraMirrorsMainCameraRotationAndFov()
        {
            var main = MainCamera(Quaternion.Euler(0f, 90f, 0f), 50f);
            var vcam = Add<CinemachineVirtualCamera>();
            vcam.transform.position = new Vector3(1f, 2f, 3f);
            vcam.gameObject.AddComponent<CinemachineFallbackCamera>();
            // The rotation is copied as soon as the component is added, before any frame. Unity's
            // Quaternion == compares with a small tolerance.
            Assert.True(vcam.transform.rotation == main.transform.rotation);
            main.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
            main.fieldOfView = 70f;
            Frames(1);
            Assert.True(vcam.transform.rotation == main.transform.rotation);
            Assert.Equal(70f, vcam.m_Lens.FieldOfView);
            main.enabled = false;
            // Once the first main camera is disabled, the fallback is expected to follow the newly
            // tagged one. It copies rotation and field of view but leaves its own position at (1,
            // 2, 3).
            var next = MainCamera(Quaternion.Euler(0f, 0f, 30f), 35f);
            Frames(1);
            Assert.True(vcam.transform.rotation == next.transform.rotation);
            Assert.Equal((35f, new Vector3(1f, 2f, 3f)), (vcam.m_Lens.FieldOfView, vcam.transform.position));
        }

        [Fact]
        public void ExposureFixHoldsFixedThreeFramesOncePerCutAndRestoresEach()
        {
            // Two volumes carry exposure overrides, one Progressive and one Fixed, and a third
            // volume has no profile. The fix is wired to the brain's camera cut event.
            AdaptationMode F = AdaptationMode.Fixed, P = AdaptationMode.Progressive;
            var modes = new[] { P, F }.Select(mode =>
            {
                var profile = ScriptableObject.CreateInstance<VolumeProfile>();
                profile.Add<Exposure>().adaptationMode.value = mode;
                Add<Volume>().profile = profile;
                return profile.components[0] as Exposure;
            }).ToArray();
            Add<Volume>();
            var brain = Add<CinemachineBrain>();
            brain.m_CameraCutEvent.AddListener(brain.gameObject.AddComponent<CinemachineExposureFix>().OnCameraCut);
            void Is(params AdaptationMode[] m) => Assert.Equal(m, modes.Select(e => e.adaptationMode.value));

            Add<CinemachineVirtualCamera>("A");
            Frames(1);
            // The first live camera counts as a cut, so both exposures are forced to Fixed.
            Is(F, F);
            var b = Add<CinemachineVirtualCamera>("B");
            // B's higher priority makes it live, which causes a cut. Exposure stays Fixed for two
            // frames and becomes Progressive again on the third, and each volume gets back its own
            // mode.
            b.Priority = 20;
            Frames(2);
            Is(F, F);
            Frames(1);
            Is(P, F);
            Frames(3);
            Is(P, F);
            // Disabling B cuts back to A, which starts another Fixed hold.
            b.enabled = false;
            Frames(1);
            Is(F, F);
        }

        /// <summary>
        /// The object is built inactive so that all four references are assigned before the
        /// manager's activation callbacks run.
        /// </summary>
        static OutlineManager Outlines()
        {
            var go = new GameObject("Outline");
            go.SetActive(false);
            var m = go.AddComponent<OutlineManager>();
            m.outlinable = go.AddComponent<Outlinable>();
            m.outliner = go.AddComponent<Outliner>();
            m.volume = go.AddComponent<CustomPassVolume>();
            m.invisibleMaterial = Mat(Unlit);
            go.SetActive(true);
            return m;
        }

        /// <summary>
        /// The order is outliner, outlinable, custom pass volume. All three are expected to match:
        /// on only while there are targets.
        /// </summary>
        static bool[] Pass(OutlineManager m) => new[] { m.outliner.enabled, m.outlinable.enabled, m.volume.enabled };

        [Fact]
        public void OutlinerOutlinesEachSubmeshAndRunsPassOnlyWithTargets()
        {
            var m = Outlines();
            Assert.Equal(new[] { false, false, false }, Pass(m));
            var target = Add<MeshFilter>("Target");
            target.sharedMesh = new Mesh { subMeshCount = 3 };
            target.gameObject.AddComponent<MeshRenderer>();
            // The child renderer has no MeshFilter, so it is expected to add no targets. Only the
            // three submeshes of the target's own renderer count, with indices 0, 1 and 2.
            Add<MeshRenderer>("NoFilter", target.gameObject);
            var other = Add<MeshFilter>("Other");
            other.sharedMesh = new Mesh();
            var otherRenderer = other.gameObject.AddComponent<MeshRenderer>();

            m.OutlineOnly(target.gameObject, Color.red);
            Assert.Equal(Color.red, m.outlinable.OutlineParameters.Color);
            Assert.Equal(new[] { 0, 1, 2 }, m.outlinable.OutlineTargets.Select(t => t.SubmeshIndex));
            Assert.All(m.outlinable.OutlineTargets, t => Assert.Same(target.gameObject, t.renderer.gameObject));
            Assert.Equal(new[] { true, true, true }, Pass(m));
            // OutlineOnly replaces the earlier targets instead of adding to them, leaving exactly
            // one for the single-submesh mesh.
            m.OutlineOnly(other.gameObject);
            Assert.Same(otherRenderer, m.outlinable.OutlineTargets.Single().renderer);
            m.RemoveOutlineOn(other.gameObject);
            Assert.Equal(new[] { false, false, false }, Pass(m));
        }

        [Fact]
        public void ColliderProxiesTakeColliderShapeAndAreMadeOnce()
        {
            var m = Outlines();
            var target = new GameObject("Target");
            var capX = Add<CapsuleCollider>("CapX", target);
            capX.radius = 0.5f;
            capX.height = 3f;
            capX.direction = 0;
            capX.center = Vector3.up;
            var capZ = Add<CapsuleCollider>("CapZ", target);
            capZ.direction = 2;
            var sphere = Add<SphereCollider>("Sphere", target);
            sphere.radius = 2f;
            sphere.center = Vector3.down;
            var box = Add<BoxCollider>("Box", target);
            box.size = new Vector3(1f, 2f, 3f);
            box.center = Vector3.forward;
            var mc = Add<MeshCollider>("Mesh", target);
            mc.sharedMesh = new Mesh();
            mc.transform.localScale = new Vector3(2f, 2f, 2f);

            // Outlining the same object twice, with a frame after each call, must not make a
            // second proxy. The result is one renderer per collider and five targets in total.
            m.AddOutlineTo(target, true);
            Frames(1);
            m.AddOutlineTo(target, true);
            Frames(1);
            Transform P(Component c) => c.transform.Find("OutlinePrimitiveMesh");
            var colliders = new Component[] { capX, capZ, sphere, box, mc };
            // Each proxy uses the invisible material and has no collider of its own.
            Assert.All(colliders, c => Assert.True(c.GetComponentsInChildren<Renderer>().Single().sharedMaterial == m.invisibleMaterial && !P(c).GetComponent<Collider>()));
            Assert.Equal(5, m.outlinable.OutlineTargets.Count);

            // The capsule primitive is 1 wide and 2 tall at unit scale. Radius 0.5 and height 3
            // therefore give the scale (1, 1.5, 1). The proxy is rolled 90° about z for an x-axis
            // capsule and 90° about x for a z-axis capsule.
            Assert.Equal((new Vector3(1f, 1.5f, 1f), Vector3.up), (P(capX).localScale, P(capX).localPosition));
            Assert.True(P(capX).localRotation == Quaternion.Euler(0f, 0f, 90f) && P(capZ).localRotation == Quaternion.Euler(90f, 0f, 0f));
            // A sphere of radius 2 needs a diameter of 4, so its scale is 4 on every axis.
            Assert.Equal((new Vector3(4f, 4f, 4f), Vector3.down), (P(sphere).localScale, P(sphere).localPosition));
            Assert.Equal((box.size, Vector3.forward), (P(box).localScale, P(box).localPosition));
            // The mesh proxy keeps unit scale even though the collider's object is scaled by 2,
            // because a child already inherits its parent's scale. It shares the collider's mesh.
            Assert.Equal((Vector3.one, Vector3.zero), (P(mc).localScale, P(mc).localPosition));
            Assert.Same(mc.sharedMesh, P(mc).GetComponent<MeshFilter>().sharedMesh);
        }
    }
}
