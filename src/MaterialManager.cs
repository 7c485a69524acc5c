/*
 * Owns a pool of MaterialUnit objects, creates materials from per-type base materials loaded from
 * a configuration asset, and builds texture atlases for groups of meshes. Units are looked up by
 * id in _matUnitList. The Get methods return an existing unit unless forceNew is set or none
 * exists, and each Create*Unit path registers the new unit. Each frame, Update advances every
 * registered unit. MaterialUnit reports when its render-unit count drops to zero or rises to one.
 * Those marks let ReleaseUnusedMaterialUnit drop unused units from the pool and then ask Unity to
 * unload unused assets.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialManager : Singleton<MaterialManager> {
	public static bool	        armorAtlasEnabled = true;
	public static bool	        weaponAtlasEnabled = true;
	public static bool          skinnedAtlasEnabled = true;
    /// <summary>
    /// Asset path of the type configuration; it is loaded in Awake and loaded again by
    /// OnBundleDownloaded.
    /// </summary>
    private static string       _matTypeConfigListPath = "Assets/Data/Material/MaterialTypeList.asset";
    public Color                _rimColor;
    public Texture2D            _falloff;
        
    /// <summary>
    /// Registered units, advanced every frame. _matUnitListCount mirrors its Count and is updated
    /// by each add, remove and clear in this class.
    /// </summary>
    private List<MaterialUnit>  _matUnitList = new List<MaterialUnit>();
    /// <summary>
    /// Units whose last render unit has left. They stay registered and updated until
    /// ReleaseUnusedMaterialUnit runs or MarkMatUnitUsed takes them back.
    /// </summary>
    private List<MaterialUnit>  _unusedMatUnitList = new List<MaterialUnit>();
    private int                 _matUnitListCount;
    
    MaterialTypeConfigList      _matTypeConfigList;

    #region Logger

    private void LogDebug(string format, params object[] args) {
        MaterialManager.Logger.Debug(format, args);
    }

    #endregion

    protected override void Awake() {
        base.Awake();

        // The config list must be loaded before any create or get call that takes a MAT_TYPE,
        // since those look the type up through it.
        _matTypeConfigList = EWDataManager.Instance.LoadData(_matTypeConfigListPath) as MaterialTypeConfigList;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        _matUnitList = null;
        _unusedMatUnitList = null;
    }

    private void Update() {
        // Uses the cached count, which the add, remove and clear paths keep equal to the list
        // size.
        for (int i = 0; i < _matUnitListCount; i++) {
            _matUnitList[i].Update();
        }
    }

    public void OnBundleDownloaded() {
        // Reloads the type configuration so that config entries from a downloaded bundle can be
        // looked up.
        _matTypeConfigList = EWDataManager.Instance.LoadData(_matTypeConfigListPath) as MaterialTypeConfigList;
    }

    public void MarkMatUnitUnused(MaterialUnit matUnit) {
        if (!_unusedMatUnitList.Contains(matUnit)) {
            _unusedMatUnitList.Add(matUnit);
        }
    }

    public void MarkMatUnitUsed(MaterialUnit matUnit) {
        // A unit that was released after going unused is registered again here, so it is pooled
        // and updated once more.
        if (_unusedMatUnitList.Contains(matUnit)) {
            _unusedMatUnitList.Remove(matUnit);
        }
        AddMaterialUnitToDict(matUnit);
    }

    public void ReleaseUnusedMaterialUnit() {
        // Removes every unused unit from the pool, then clears the unused list and calls
        // Resources.UnloadUnusedAssets.
        var count = _unusedMatUnitList.Count;
        for (int i = 0; i < count; i++) {
            var matUnit = _unusedMatUnitList[i];
            RemoveMaterialUnitFromDict(matUnit);
        }
        _unusedMatUnitList.Clear();
        Resources.UnloadUnusedAssets();
    }

    public void ReleaseAll() {
        // Drops every unit, including ones still in use, and resets the cached count so Update
        // stops touching them.
        _matUnitList.Clear();
        _matUnitListCount = _matUnitList.Count;
        _unusedMatUnitList.Clear();
        Resources.UnloadUnusedAssets();
    }

    private void AddMaterialUnitToDict(MaterialUnit matUnit) {
        if (!_matUnitList.Contains(matUnit)) {
            _matUnitList.Add(matUnit);
            _matUnitListCount = _matUnitList.Count;
        }
    }

    private void RemoveMaterialUnitToDict(MaterialUnit matUnit) {
        if (_matUnitList.Contains(matUnit)) {
            _matUnitList.Remove(matUnit);
            _matUnitListCount = _matUnitList.Count;
            matUnit = null;
        }
    }

    private void RemoveMaterialUnitFromDict(MaterialUnit matUnit) {
        if (_matUnitList.Contains(matUnit)) {
            _matUnitList.Remove(matUnit);
            _matUnitListCount = _matUnitList.Count;
        }
    }

    public Material CreateMaterial(string matID, MAT_TYPE matType) {
        // Each CreateMaterial variant returns a new Material cloned from a base and named matID;
        // none of them registers anything in the pool.
        var typeConfig = _matTypeConfigList.GetConfig(matType);
        return new Material(typeConfig._baseMat) { name = matID };
    }

    public Material CreateMaterial(string matID, MaterialTypeConfig typeConfig) {
        return new Material(typeConfig._baseMat) { name = matID };
    }

    public Material CreateMaterialCopy(string matID, Material baseMat) {
        return new Material(baseMat) { name = matID };
    }

    public Material CreateMaterialCopyMainTex(string matID, MaterialTypeConfig typeConfig, Texture texture) {
        return new Material(typeConfig._baseMat) { name = matID, mainTexture = texture };
    }

    public MaterialUnit CreateMaterialUnit(string matID, MAT_TYPE matType) {
        // Create*Unit methods build the material, wrap it with its type config and register it,
        // even when a unit with the same id already exists.
        var typeConfig = _matTypeConfigList.GetConfig(matType);
        var mat = CreateMaterial(matID, typeConfig);
        var matUnit = new MaterialUnit(matID, mat, typeConfig);
        AddMaterialUnitToDict(matUnit);
        return matUnit;
    }

    public MaterialUnit CreateMaterialUnitCopy(string matID, MAT_TYPE matType, Material baseMat) {
        var typeConfig = _matTypeConfigList.GetConfig(matType);
        var mat = CreateMaterialCopy(matID, baseMat);
        var matUnit = new MaterialUnit(matID, mat, typeConfig);
        AddMaterialUnitToDict(matUnit);
        return matUnit;
    }

    public MaterialUnit CreateMaterialUnitCopyMainTex(string matID, MAT_TYPE matType, Texture texture) {
        var typeConfig = _matTypeConfigList.GetConfig(matType);
        var mat = CreateMaterialCopyMainTex(matID, typeConfig, texture);
        var matUnit = new MaterialUnit(matID, mat, typeConfig);
        AddMaterialUnitToDict(matUnit);
        return matUnit;
    }

    private MaterialUnit GetMatUnit(string matID) {
        // Linear search that returns the first unit with a matching id, or null. Because forceNew
        // can add units with a repeated id, the earliest registered one wins.
        MaterialUnit matUnit = null;
        var count = _matUnitListCount;
        for (int i = 0; i < count; i++) {
            if (_matUnitList[i]._id == matID) {
                matUnit = _matUnitList[i];
                break;
            }
        }
        return matUnit;
    }

    public MaterialUnit GetMaterial(string matID, MAT_TYPE matType, bool forceNew = false) {
        // With forceNew, a second unit with the same id is registered, while later lookups still
        // return the first.
        var matUnit = GetMatUnit(matID);
        if (forceNew || matUnit == null) {
            matUnit = CreateMaterialUnit(matID, matType);
        }
        return matUnit;
    }

    /// <summary>
    /// Must have same properties
    /// Copy New if ID is null
    /// </summary>
    public MaterialUnit GetAtlas(string matID, MAT_TYPE matType, List<Mesh> meshList, List<Renderer> rendererList, bool forceNew = false) {
        // The atlas is built only when a new unit is made. An existing unit for matID is returned
        // as is, and the meshes are left untouched.
        var matUnit = GetMatUnit(matID);
        if (forceNew || matUnit == null) {
            matUnit = CreateMaterialUnit(matID, matType);
            CombineMaterial(matUnit._material, meshList, rendererList);
        }
        return matUnit;
    }

    /// <summary>
    /// Must have same properties
    /// Copy New if ID is null
    /// </summary>
    public MaterialUnit GetAtlas(string matID, MAT_TYPE matType, List<Mesh> meshList, List<Texture2D> textureList, bool forceNew = false) {
        var matUnit = GetMatUnit(matID);
        // Same as the renderer overload, except the textures are given directly, one per mesh in
        // the same order.
        if (forceNew || matUnit == null) {
            matUnit = CreateMaterialUnit(matID, matType);
            CombineMaterial(matUnit._material, meshList, textureList);
        }
        return matUnit;
    }

    public MaterialUnit GetMaterialCopy(string matID, MAT_TYPE matType, Material baseMat, bool forceNew = false) {
        var matUnit = GetMatUnit(matID);
        if (forceNew || matUnit == null) {
            matUnit = CreateMaterialUnitCopy(matID, matType, baseMat);
        }
        return matUnit;
    }

    public MaterialUnit GetMaterialCopyMainTex(string matID, MAT_TYPE matType, Texture texture, bool forceNew = false) {
        var matUnit = GetMatUnit(matID);
        if (forceNew || matUnit == null) {
            matUnit = CreateMaterialUnitCopyMainTex(matID, matType, texture);
        }
        return matUnit;
    }

    public void InitMatKeyword(Material mat) {
        // Rim lighting is switched on through shader keywords unless GameSettings reports iPhone
        // or touch, where the off keyword is enabled instead; one keyword of the pair is always
        // left enabled.
        if (!GameSettings.Instance.IsIphoneOrTouch()) {
            mat.DisableKeyword("DEFAULT_PLAYER_RIM_OFF");
            mat.EnableKeyword("DEFAULT_PLAYER_RIM_ON");
        } else {
            mat.DisableKeyword("DEFAULT_PLAYER_RIM_ON");
            mat.EnableKeyword("DEFAULT_PLAYER_RIM_OFF");
        }
    }

    static void CombineMaterial(Material newMat, List<Mesh> meshList, List<Texture2D> textureList) {
        // Packs the textures into one atlas of at most 1024 by 1024 with mipmaps, then rewrites
        // each mesh's UVs into its packed rectangle. Mesh i pairs with texture i, so there must be
        // at least as many textures as meshes.
        Texture2D[] texArray = new Texture2D[textureList.Count];
        for (int i = 0; i < textureList.Count; i++) {
            texArray[i] = textureList[i];
        }
        int maxTextureMapSize = 1024;
        Texture2D newTexture = new Texture2D(maxTextureMapSize, maxTextureMapSize, TextureFormat.RGBA32, true);
        int padding = 0;
        if (texArray.Length == 1) {
            padding = 0;
        } else {
            padding = 0;
        }
        // PackTextures returns one rect per texture, in normalized 0 to 1 atlas coordinates.
        Rect[] uvList = newTexture.PackTextures(texArray, padding, maxTextureMapSize);
        newTexture.name = "new_atlas_" + newTexture.GetInstanceID();
        newTexture.wrapMode = TextureWrapMode.Clamp;
        newTexture.filterMode = FilterMode.Bilinear;
        // updateMipmaps true rebuilds mipmaps on upload; makeNoLongerReadable false keeps the
        // pixels readable.
        newTexture.Apply(true, false);

        for (int i = 0; i < meshList.Count; i++) {
            Vector2 uvScale = new Vector2(uvList[i].width, uvList[i].height);
            Vector2 uvOffset = new Vector2(uvList[i].x, uvList[i].y);
            Vector2[] newUVList = new Vector2[meshList[i].uv.Length];
            for (int j = 0; j < meshList[i].uv.Length; j++) {
                Vector2 uv = meshList[i].uv[j];
                // Example: UV (0.5, 0.5) in a rect at x 0.5, y 0 with size 0.5 by 0.5 becomes
                // (0.75, 0.25).
                Vector2 newUV = Vector2.Scale(uv, uvScale) + uvOffset;
                newUVList[j] = newUV;
            }
            // The meshes are changed in place; callers can pass copies made by CopyMesh to keep
            // the originals.
            meshList[i].uv = newUVList;
        }
        newMat.mainTexture = newTexture;
    }

    static void CombineMaterial(Material newMat, List<Mesh> meshList, List<Renderer> rendererList) {
        List<Texture2D> textureList = new List<Texture2D>();
        for (int i = 0; i < rendererList.Count; i++) {
            // Takes each renderer's shared main texture; one that is not a Texture2D adds null.
            textureList.Add(rendererList[i].sharedMaterial.mainTexture as Texture2D);
        }
        CombineMaterial(newMat, meshList, textureList);
    }

    public static Mesh CopyMesh(Mesh mesh) {
        var copy = new Mesh() {
            vertices = mesh.vertices,
            uv = mesh.uv,
            uv2 = mesh.uv2,
            triangles = mesh.triangles,
            tangents = mesh.tangents,
            subMeshCount = mesh.subMeshCount,
            normals = mesh.normals,
            colors32 = mesh.colors32,
            colors = mesh.colors,
            bounds = mesh.bounds,
            boneWeights = mesh.boneWeights,
            bindposes = mesh.bindposes
        };
        // Triangles are set again per submesh after subMeshCount, so each submesh keeps its own
        // index list.
        for (int i = 0; i < mesh.subMeshCount; i++) {
            copy.SetTriangles(mesh.GetTriangles(i), i);
        }
        // Bounds are assigned again after the triangles, so the source bounds are the final value.
        copy.bounds = mesh.bounds;
        return copy;
	}

    #region Logger

    /// <summary>
    /// Logger named Material, shared by MaterialManager, MaterialUnit, RenderUnit and
    /// RenderUnitGroup through their LogDebug helpers.
    /// </summary>
    public class Logger : LoggerSingleton<Logger> {
        public Logger() {
            SetLoggerName("Material");
        }
    }

    #endregion
}
