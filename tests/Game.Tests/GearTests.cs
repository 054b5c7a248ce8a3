/*
 * Exercises gear loading, material handling, gear and type filters, level info and map bundle
 * loading inside the engine test host, using real PNG files written to a temporary folder for each
 * test. Png builds tiny one-row RGBA images by hand, so a test can check a loaded texture by
 * reading back a red value it chose. Customizer registers the database templates, addressable
 * prefabs and deck renderer that gear objects resolve against, and it must run before any gear
 * object is built on c. Loading is asynchronous: Loaded and Until pump engine frames for up to
 * five seconds until a condition holds, and the callers assert afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using SkaterXL.Core;
using SkaterXL.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class GearTests : EngineTest, IDisposable
    {
        /// <summary>
        /// Material property that every texture change and texture read in these tests targets.
        /// </summary>
        const string Map = "_BaseColorMap";
        /// <summary>
        /// Made for each test instance; Dispose deletes it along with every file written into it.
        /// </summary>
        readonly string dir = Directory.CreateTempSubdirectory("gear").FullName;
        /// <summary>
        /// Placed on every prefab material, so a test can tell an untouched material from a changed
        /// one by reference.
        /// </summary>
        readonly Texture2D original = new Texture2D(1, 1);
        /// <summary>
        /// Base griptape material registered under the addressable key grip; set by Customizer.
        /// </summary>
        Material gripBase;
        /// <summary>
        /// Null until Customizer runs, so gear objects must be built after that call.
        /// </summary>
        CharacterCustomizer c;

        /// <summary>
        /// Declared with new, and the class lists IDisposable again, so the interface call made
        /// after each test lands here; it runs the host teardown first and then removes the
        /// temporary folder recursively.
        /// </summary>
        public new void Dispose()
        {
            base.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Writes a PNG one pixel high with one pixel per argument (red set to that byte, green and
        /// blue 0, alpha 255) and returns its path; Png("skin.png", 10, 200) gives a 2x1 image
        /// whose pixel 1 reads back as red 200.
        /// </summary>
        string Png(string name, params byte[] reds)
        {
            var z = new MemoryStream();
            // leaveOpen keeps z usable after the using block flushes and closes the compressor,
            // and that close must happen before z.ToArray or the zlib data would be incomplete.
            using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true))
            {
                // A filter type byte of 0 (no filter) comes before the row, followed by four bytes
                // per pixel.
                zs.Write(new byte[] { 0 }.Concat(reds.SelectMany(r => new byte[] { r, 0, 0, 255 })).ToArray());
            }
            var png = new MemoryStream();
            // Every PNG begins with this fixed eight-byte signature.
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            // IHDR holds width reds.Length and height 1 as big-endian ints, then bit depth 8,
            // colour type 6 (RGBA), and zero compression, filter and interlace methods.
            Chunk(png, "IHDR", BE(reds.Length).Concat(BE(1)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", z.ToArray());
            // IEND closes the file and has an empty body.
            Chunk(png, "IEND", new byte[0]);
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, png.ToArray());
            return path;
        }

        /// <summary>
        /// Writes one PNG chunk: the big-endian data length, the type name plus data, then the
        /// CRC-32 over the type and data only, leaving the length out.
        /// </summary>
        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] body = type.Select(ch => (byte)ch).Concat(data).ToArray();
            // Reflected CRC-32: it starts from all ones, processes each byte bit by bit with the
            // polynomial, and inverts the result at the end.
            uint c = ~0u;
            foreach (byte b in body)
            {
                c ^= b;
                for (int k = 0; k < 8; k++)
                {
                    // (uint)-(int)(c & 1) is all ones when the low bit is set and zero otherwise,
                    // so the polynomial is XORed in only for a 1 bit, with no branch.
                    c = (c >> 1) ^ (0xEDB88320u & (uint)-(int)(c & 1));
                }
            }
            s.Write(BE(data.Length));
            s.Write(body);
            s.Write(BE((int)~c));
        }

        /// <summary>
        /// Big-endian bytes of v with the most significant first, as PNG lengths, sizes and CRCs
        /// require; BE(2) gives 0, 0, 0, 2.
        /// </summary>
        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        /// <summary>
        /// Material on a Lit shader with the given texture, which may be null, in the base colour
        /// slot.
        /// </summary>
        static Material Mat(Texture texture)
        {
            var m = new Material(new Shader("Lit"));
            m.SetTexture(Map, texture);
            return m;
        }

        /// <summary>
        /// In-memory texture one pixel high with the given red values, used as alpha mask input.
        /// </summary>
        static Texture2D Mask(params byte[] reds)
        {
            var t = new Texture2D(reds.Length, 1);
            t.SetPixels(reds.Select(r => (Color)new Color32(r, 0, 0, 255)).ToArray());
            return t;
        }

        /// <summary>
        /// Reads the texture from the first slot of the renderer's shared materials, not its
        /// per-instance ones.
        /// </summary>
        static Texture Tex(GameObject go, string property = Map) => go.GetComponent<Renderer>().sharedMaterials[0].GetTexture(property);

        /// <summary>
        /// Red channel (0-255) of pixel i; the cast means it only works when the texture is a
        /// Texture2D.
        /// </summary>
        static int Red(GameObject go, int i = 0) => ((Texture2D)Tex(go)).GetPixels32()[i].r;

        /// <summary>
        /// Pumps frames until done holds or five seconds pass; it never fails on timeout, so the
        /// caller's asserts decide the outcome.
        /// </summary>
        static void Until(Func<bool> done)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < 5000)
            {
                Frames();
            }
        }

        /// <summary>
        /// Sets the gear visible before loading so the loaded instance is active, starts the load
        /// and waits for it to end, then returns the same object for asserts or further use.
        /// </summary>
        static T Loaded<T>(T gear) where T : GearObject
        {
            gear.SetVisible(true);
            gear.Load();
            Until(() => !gear.IsLoading);
            return gear;
        }

        /// <summary>
        /// One material change that swaps the base colour texture for the file at path.
        /// </summary>
        static MaterialChange[] Changes(string path) => new[] { new MaterialChange { textureChanges = new[] { new TextureChange { textureID = Map, path = path } } } };

        /// <summary>
        /// Clothing whose name and type are both set to type; the type picks the template, and
        /// Cloth("Shirt") still finds the lowercase shirt template.
        /// </summary>
        ClothingGearObjet Cloth(string type, MaterialChange[] changes = null) => new ClothingGearObjet(new CharacterGearInfo { name = type, type = type, materialChanges = changes }, c);

        /// <summary>
        /// Builds everything gear resolves against: database templates, addressable prefabs for
        /// Body, Shirt and Pants (Hat gets a template but no prefab, which the failure test relies
        /// on), the grip base material, the customizer's parents and eye transforms, and a deck
        /// renderer whose material controller has the id griptape.
        /// </summary>
        void Customizer()
        {
            Add<SaveManager>();
            var db = Add<GearDatabase>();
            // The id is lowercase, yet a body of type Male still finds it; its left eye position
            // is copied to c.leftEye on load.
            db.bodyTemplates.Add(new CharacterBodyTemplate { id = "male", path = "Body", leftEyeLocalPosition = Vector3.left });
            db.gearTemplates.Add(new CharacterGearTemplate { id = "shirt", path = "Shirt", category = ClothingGearCategory.Top });
            db.gearTemplates.Add(new CharacterGearTemplate { id = "pants", path = "Pants", category = ClothingGearCategory.Bottom });
            db.gearTemplates.Add(new CharacterGearTemplate { id = "hat", path = "Hat", category = ClothingGearCategory.Hat });
            db.griptapeMaterial = new AssetReferenceMaterial("grip");
            Addressables.Add("grip", gripBase = Mat(null));
            foreach (string key in new[] { "Body", "Shirt", "Pants" })
            {
                GameObject prefab = EngineHost.CreatePrefab(key);
                prefab.AddComponent<MeshRenderer>().sharedMaterials = new[] { Mat(original) };
                prefab.AddComponent<MaterialController>();
                Addressables.Add(key, prefab);
            }
            c = Add<CharacterCustomizer>();
            c.clothingParent = new GameObject("Clothing").transform;
            c.leftEye = new GameObject("Left Eye").transform;
            c.rightEye = new GameObject("Right Eye").transform;
            var deck = Add<MeshRenderer>("Deck");
            deck.sharedMaterials = new[] { Mat(null) };
            var mc = deck.gameObject.AddComponent<MaterialController>();
            mc.materialID = "griptape";
            // With no materialIndex set, the target uses slot 0.
            mc.targets.Add(new MaterialController.TargetMaterialConfig { renderer = deck });
            c.deckParent = deck.transform;
        }

        [Fact]
        public void BodyClothingAndGriptapeLoadOnCustomizerFromFiles()
        {
            Customizer();
            // The skin is 2x1, so the check below reads pixel 1 (value 200) rather than pixel 0.
            var body = Loaded(new CharacterBodyObject(new CharacterBodyInfo { name = "Me", type = "Male", materialChanges = Changes(Png("skin.png", 10, 200)) }, c));
            var shirt = Loaded(Cloth("Shirt", Changes(Png("tee.png", 30))));
            var grip = Loaded(new GripTapeObject(new BoardGearInfo { type = "Griptape", materialChanges = Changes(Png("grip.png", 40)) }, c));
            Assert.All(new GearObject[] { body, shirt, grip }, g => Assert.Equal(GearObjectState.Finished, g.State));
            // Body instances are parented under the customizer's clothing parent.
            Assert.Same(c.clothingParent, body.gameObject.transform.parent);
            Assert.True(body.gameObject.activeSelf && shirt.gameObject.activeSelf);
            Assert.Equal(200, Red(body.gameObject, 1));
            Assert.Equal(30, Red(shirt.gameObject));
            // Griptape has no object of its own to check; its texture ends up on the deck
            // renderer.
            Assert.Equal(40, Red(c.deckParent.gameObject));
            Assert.Equal(Vector3.left, c.leftEye.localPosition);
            shirt.SetVisible(false);
            Assert.False(shirt.gameObject.activeSelf);
            var other = Add<CharacterCustomizer>();
            other.clothingParent = new GameObject().transform;
            // TransferTo moves the instance under the other customizer's clothing parent.
            body.TransferTo(other);
            Assert.Same(other.clothingParent, body.gameObject.transform.parent);
        }

        [Fact]
        public void MissingTemplatePrefabOrFileFailsTheObject()
        {
            Customizer();
            var cape = Cloth("Cape");
            // With a Shirt equipped, equipping Cape, which has no template, leaves it out of
            // equippedGear.
            c.EquipGear(Cloth("Shirt"));
            c.EquipGear(cape);
            Assert.DoesNotContain(cape, c.equippedGear);
            cape.Load();
            // Gear with no template fails as soon as Load is called, with no frames pumped.
            Assert.Equal(GearObjectState.Failed, cape.State);
            // A body whose type matches no body template is already Failed right after
            // construction.
            Assert.Equal(GearObjectState.Failed, new CharacterBodyObject(new CharacterBodyInfo { type = "Alien" }, c).State);
            // Hat has a template but no registered prefab.
            Assert.Equal(GearObjectState.Failed, Loaded(Cloth("Hat")).State);
            // This file is never written, so the texture read fails for both clothing and
            // griptape.
            MaterialChange[] none = Changes(Path.Combine(dir, "none.png"));
            Assert.Equal(GearObjectState.Failed, Loaded(Cloth("Shirt", none)).State);
            Assert.Equal(GearObjectState.Failed, Loaded(new GripTapeObject(new BoardGearInfo { materialChanges = none }, c)).State);
        }

        [Fact]
        public void CancelledLoadFinishesAndDisposeDestroysInstance()
        {
            Customizer();
            var shirt = Cloth("Shirt", Changes(Png("tee.png", 30)));
            shirt.Load();
            // Cancelling straight after Load still ends in Finished, but the texture change is not
            // applied and the prefab texture stays.
            shirt.CancelLoading();
            Until(() => !shirt.IsLoading);
            Assert.Equal(GearObjectState.Finished, shirt.State);
            Assert.Same(original, Tex(shirt.gameObject));
            GameObject instance = shirt.gameObject;
            shirt.Dispose();
            // Unity destroys objects at the end of a frame, so the instance reads as null only
            // after one frame.
            Frames();
            Assert.True(instance == null);
            var pants = Cloth("Pants");
            pants.Load();
            // Disposed while its load is in flight: the load still finishes, and two frames later
            // no Pants object exists.
            pants.Dispose();
            Until(() => !pants.IsLoading);
            Frames(2);
            Assert.Equal(GearObjectState.Finished, pants.State);
            Assert.Null(GameObject.Find("Pants"));
        }

        [Fact]
        public void BodyBlocksBodyClothingBlocksByCategoryOthersNever()
        {
            Customizer();
            CharacterBodyObject Body() => new CharacterBodyObject(new CharacterBodyInfo { type = "male" }, c);
            var shirt = Cloth("Shirt");
            var grip = new GripTapeObject(new BoardGearInfo(), c);
            // Any two bodies block each other, and clothing blocks clothing of the same type
            // regardless of case; bodies, clothing and griptape never block across kinds, and
            // griptape does not block griptape.
            Assert.True(Body().Blocks(Body()));
            Assert.True(shirt.Blocks(Cloth("shirt")));
            Assert.False(shirt.Blocks(Cloth("Pants")));
            Assert.False(Body().Blocks(shirt) || shirt.Blocks(Body()) || shirt.Blocks(grip) || grip.Blocks(shirt) || grip.Blocks(grip));
        }

        [Fact]
        public void FirstReplacedTextureIsRestored()
        {
            Customizer();
            var shirt = Cloth("Shirt");
            Texture a = new Texture2D(1, 1), b = new Texture2D(1, 1);
            shirt.Load();
            // Requested while the shirt is still loading; it takes effect once loading has
            // finished and two more frames have run.
            shirt.TemporarilyReplaceTexture("", Map, a);
            Until(() => !shirt.IsLoading);
            Frames(2);
            Assert.Same(a, Tex(shirt.gameObject));
            shirt.TemporarilyReplaceTexture(null, Map, b);
            Assert.Same(b, Tex(shirt.gameObject));
            // Revert restores the texture from before the first replacement, not the one from
            // before the latest.
            shirt.RevertReplacedTextures();
            Assert.Same(original, Tex(shirt.gameObject));
            // The same holds for a fresh round: after b and then a, revert still brings back the
            // prefab texture.
            shirt.TemporarilyReplaceTexture("", Map, b);
            shirt.TemporarilyReplaceTexture("", Map, a);
            shirt.RevertReplacedTextures();
            Assert.Same(original, Tex(shirt.gameObject));
        }

        [Fact]
        public void GriptapeWithoutTextureChangesKeepsBaseMaterial()
        {
            Customizer();
            // Repeated three times, so equipping again after Dispose still reuses the base
            // material instead of a copy.
            for (int i = 0; i < 3; i++)
            {
                var grip = new GripTapeObject(new BoardGearInfo { type = "Griptape" }, c);
                c.EquipGear(grip);
                Until(() => !grip.IsLoading);
                Assert.Same(gripBase, grip.material);
                Assert.Same(gripBase, c.deckParent.GetComponent<Renderer>().sharedMaterials[0]);
                // With no texture changes, no material instance is created.
                Assert.Empty(grip.instantiatedMaterials);
                grip.Dispose();
                Frames();
            }
        }

        /// <summary>
        /// Renderer with the given materials and one controller target per slot index, so
        /// controller calls act on every slot.
        /// </summary>
        static MaterialController Controller(params Material[] materials)
        {
            var r = Add<MeshRenderer>();
            r.sharedMaterials = materials;
            var mc = r.gameObject.AddComponent<MaterialController>();
            for (int i = 0; i < materials.Length; i++)
            {
                mc.targets.Add(new MaterialController.TargetMaterialConfig { renderer = r, materialIndex = i });
            }
            return mc;
        }

        [Fact]
        public void MaterialControllerSetsReplacesCopiesAndResets()
        {
            Material orig = Mat(original), second = Mat(null);
            MaterialController mc = Controller(orig, second);
            Texture a = new Texture2D(1, 1), b = new Texture2D(1, 1);
            // Builds a new material from the current one with the map overridden; the renderer is
            // not touched until SetMaterial.
            Material changed = mc.GenerateMaterialWithChanges(new Dictionary<string, Texture> { [Map] = a });
            Assert.Same(a, changed.GetTexture(Map));
            mc.SetMaterial(changed);
            Assert.All(mc.GetComponent<Renderer>().sharedMaterials, m => Assert.Same(changed, m));
            // ReplaceTexture edits the current material in place and returns the texture it
            // replaced.
            Assert.Same(a, mc.ReplaceTexture(Map, b));
            Assert.Same(b, changed.GetTexture(Map));
            // The copy reflects the original material rather than the changed one, so it still
            // carries the prefab texture.
            Material copy = mc.GetMaterialCopy();
            Assert.NotSame(orig, copy);
            Assert.Same(original, copy.GetTexture(Map));
            // Reset puts each slot's original material back and destroys the generated one a frame
            // later; the originals survive, and a second reset does not destroy them either.
            mc.ResetMaterial();
            Frames();
            Assert.All(mc.GetComponent<Renderer>().sharedMaterials, m => Assert.Same(orig, m));
            Assert.True(changed == null);
            Assert.False(orig == null || second == null);
            mc.ResetMaterial();
            Frames();
            Assert.False(orig == null);
            mc = Controller(second);
            // Reset restores the original slot material right away, with no frame run between.
            mc.SetMaterial(changed = Mat(null));
            mc.ResetMaterial();
            Assert.Same(second, mc.GetComponent<Renderer>().sharedMaterial);
        }

        [Fact]
        public void AlphaMasksIntersectAndSizeMismatchGivesNone()
        {
            MaterialController mc = Controller(Mat(null));
            // Both masks are 4x1, and with threshold 100 a pixel stays 255 only where every mask
            // exceeds it: pixel 0 fails on head 0, pixel 1 on head 100 (equal is not enough),
            // pixel 2 on torso 50, and pixel 3 passes with 250 and 250.
            var head = new AlphaMaskTextureInfo { type = AlphaMaskLocation.Head, texture = Mask(0, 100, 200, 250) };
            var torso = new AlphaMaskTextureInfo { type = AlphaMaskLocation.Torso, texture = Mask(250, 250, 50, 250) };
            mc.alphaMasks = new[] { head, torso };
            var configs = new List<GearAlphaMaskConfig>
            {
                new GearAlphaMaskConfig { MaskLocation = AlphaMaskLocation.Head, Threshold = 100 },
                new GearAlphaMaskConfig { MaskLocation = AlphaMaskLocation.Torso, Threshold = 100 }
            };
            mc.UpdateAlphaMaskFor(configs, 1);
            var mask = (Texture2D)Tex(mc.gameObject, "_texture2D_alphacut");
            Assert.Equal(new byte[] { 0, 0, 0, 255 }, mask.GetPixels32().Select(p => p.r));
            // Materials generated afterwards carry the combined mask.
            Assert.Same(mask, mc.GenerateMaterialWithChanges(new Dictionary<string, Texture>()).GetTexture("_texture2D_alphacut"));
            // A 2x1 torso cannot be intersected with a 4x1 head, so the alpha cut texture is
            // cleared to null.
            torso.texture = Mask(250, 250);
            mc.UpdateAlphaMaskFor(configs, 2);
            Assert.Null(Tex(mc.gameObject, "_texture2D_alphacut"));
        }

        [Fact]
        public void SkaterFiltersGearAndFindsBuiltInCustomizations()
        {
            var db = Add<GearDatabase>();
            var female = new CustomizedPlayerDataV2 { body = new CharacterBodyInfo { type = "Female" } };
            db.builtInSkaters.Add(new CustomizedPlayerDataV2 { body = new CharacterBodyInfo { type = "Male" } });
            db.builtInSkaters.Add(female);
            var filter = new TypeFilter { includedTypes = new[] { "shirt" }, excludedTags = new string[0] };
            var skater = new SkaterInfo { bodyID = "FEMALE", GearFilters = new TypeFilterList(new List<TypeFilter> { filter }) };
            // The bodyID FEMALE finds the built-in skater whose body type is Female, regardless of
            // case.
            Assert.Same(female, skater.customizations);
            Assert.True(female.IsSkater(skater));
            Assert.False(db.builtInSkaters[0].IsSkater(skater));
            // With no excluded tags, a tagged shirt passes; pants fall outside the included types.
            Assert.True(skater.GearFilters[0].Includes(new CharacterGearInfo { type = "shirt", tags = new[] { "new" } }));
            Assert.False(skater.GearFilters[0].Includes(new CharacterGearInfo { type = "pants" }));
        }

        [Fact]
        public void TypeFilterRejectsByTypeCustomAndTags()
        {
            var f = new TypeFilter { allowCustomGear = false, requiredTag = "pro", excludedTags = new[] { "old" }, includedTypes = new[] { "SHIRT" } };
            GearInfo Gear(string type, bool custom, params string[] tags) => new GearInfo { type = type, isCustom = custom, tags = tags };
            // Included types are compared without case. Each later case fails on one rule: a null
            // type, custom gear while allowCustomGear is false, a missing required tag pro, and
            // the excluded tag old even when pro is present; a SkaterInfo is rejected too.
            Assert.True(f.Includes(Gear("Shirt", false, "pro")));
            Assert.False(f.Includes(Gear(null, false, "pro")));
            Assert.False(f.Includes(Gear("shirt", true, "pro")));
            Assert.False(f.Includes(Gear("shirt", false, "new")));
            Assert.False(f.Includes(Gear("shirt", false, "pro", "old")));
            Assert.False(f.Includes(new SkaterInfo()));
        }

        [Fact]
        public void LevelInfoNamesItselfAndLoadsItsPreview()
        {
            Add<SaveManager>();
            string map = Path.Combine(dir, "Park - by Someone");
            Png("Park - by Someone.png", 7);
            // The map path has no extension; its preview is the Park - by Someone.png written next
            // to it.
            var level = new LevelInfo(map, true);
            // FullName is the name, then " / by ", then the author.
            Assert.Equal("Park / by Someone", level.FullName);
            Texture2D shown = null;
            level.LoadPreviewImage(t => shown = t);
            // The first load is asynchronous, so frames are pumped until the callback fires.
            Until(() => shown != null);
            Assert.Equal(7, shown.GetPixels32()[0].r);
            int calls = 0;
            // Once the preview is loaded, later requests call back at once, with no frames pumped.
            level.LoadPreviewImage(t => calls++);
            level.LoadPreviewImage(t => calls++);
            Assert.Equal(2, calls);
            // Equality depends on the path and on the second constructor argument.
            Assert.Equal(level, new LevelInfo(map, true));
            Assert.NotEqual(level, new LevelInfo(map, false));
            // Unloading destroys the preview texture, which reads as null after a frame.
            level.UnloadPreviewImage();
            Frames();
            Assert.True(shown == null);
        }

        /// <summary>
        /// The author follows "by" whether the parts are separated by " - ", spaces or underscores;
        /// without "by" the author is empty and the whole file name is the level name.
        /// </summary>
        [Theory]
        [InlineData("Park - by Someone", "Someone")]
        [InlineData("Park by Someone", "Someone")]
        [InlineData("Park_by_Someone", "Someone")]
        [InlineData("Park", "")]
        public void LevelNameAndAuthorFromFileName(string file, string author)
        {
            var level = new LevelInfo(Path.Combine(dir, file), true);
            Assert.Equal(("Park", author), (level.name, level.author));
        }

        [Fact]
        public void PreviewPrefersPngThenJpgThenJpegAndUnloadWaitsForPendingLoad()
        {
            Add<SaveManager>();
            // Only the file names matter for choosing a preview, so the files are left empty.
            foreach (string f in new[] { "A.jpg", "A.jpeg", "B.jpeg", "C.png", "C.jpg" })
            {
                File.WriteAllText(Path.Combine(dir, f), "");
            }
            string Preview(string map) => Path.GetFileName(new LevelInfo(Path.Combine(dir, map), true).previewImagePaths.Single());
            // A has .jpg and .jpeg and gets .jpg; B has only .jpeg; C has .png and .jpg and gets
            // .png.
            Assert.Equal(new[] { "A.jpg", "B.jpeg", "C.png" }, new[] { Preview("A"), Preview("B"), Preview("C") });
            Png("D.png", 9);
            var level = new LevelInfo(Path.Combine(dir, "D"), true);
            bool called = false;
            level.LoadPreviewImage(t => called = true);
            // The pending load task is private, so it is read by reflection to wait for it after
            // unloading.
            var load = (System.Threading.Tasks.Task)typeof(LevelInfo).GetField("previewLoadingTask", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(level);
            // Unloaded while the load is still pending: once the task ends, the callback has not
            // run and no preview is kept.
            level.UnloadPreviewImage();
            Until(() => load.IsCompleted);
            Assert.False(called);
            Assert.Null(level.previewImage);
        }

        [Fact]
        public void DecryptAssetBundleOpensFirstSceneAndMissingBundleLeavesScene()
        {
            // Bundles are looked up by target name under Documents/SkaterXL/Maps.
            string maps = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments) + $"/{nameof(SkaterXL)}/Maps";
            // Of the bundle's two scenes, the first one, Park, is the one expected to open.
            AssetBundle.Add(Path.Combine(maps, "park"), new AssetBundle().AddScene("Assets/Park.unity").AddScene("Assets/Other.unity"));
            SceneManager.Add("Park", () => new GameObject("Park Root"));
            // With no targetAsset set, nothing has loaded after two frames and the component is
            // still alive.
            var missing = Add<DecryptAssetBundle>();
            Frames(2);
            Assert.Equal("", SceneManager.GetActiveScene().name);
            Assert.False(missing == null);
            // With the target park, the Park scene becomes active and the earlier component no
            // longer exists.
            Add<DecryptAssetBundle>().targetAsset = "park";
            Frames(2);
            Assert.Equal("Park", SceneManager.GetActiveScene().name);
            Assert.True(missing == null);
        }
    }
}
