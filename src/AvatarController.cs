/*
 * Builds and drives the rendering of a character owned by an ActionController. InitAgent stores
 * the owner, creates three RenderUnitGroups (skinned body, armor, weapon) and builds the petrify
 * and crack modifier configs. Most later methods index those groups, so InitAgent must run first.
 * ProcessAvatar or CombineSkinnedObject then wrap the character's renderers in RenderUnits, either
 * with per-renderer material copies or with a shared texture atlas. After that, the flash,
 * petrify, crack, spawn, despawn and form-change methods swap material types or start and stop
 * material modifiers on the groups, and _curMatType records the active type.
 */
using System.Collections.Generic;
using UnityEngine;

public class AvatarController : MonoBehaviour, EWAgent {
	/// <summary>
	/// Passes the name "AvatarController" to LoggerSingleton.SetLoggerName when the singleton
	/// instance is constructed.
	/// </summary>
	private class Logger : LoggerSingleton<AvatarController.Logger> {
		public Logger() {
			LoggerSingleton<AvatarController.Logger>.SetLoggerName("AvatarController");
		}
	}
	protected Transform _thisTransform;
	protected GameObject _thisObject;
	private ActionController _owner;
	/// <summary>
	/// Set in Awake from the direct child "Bip001"; CombineSkinnedObject searches this transform
	/// and its descendants for bone names, so it needs that child to exist.
	/// </summary>
	private Transform _rootBone;
	/// <summary>
	/// Snapshot of child renderers taken by ProcessAvatar; DisplayRenderer toggles exactly this
	/// set, so renderers added after the snapshot are not affected.
	/// </summary>
	private Renderer[] _renderers;
	private SkinnedMeshRenderer _skinnedMeshRenderer;
	/// <summary>
	/// Created once by InitRenderUnit with exactly the keys AC_SKINNED, AC_ARMOR and AC_WEAPON;
	/// other methods index these keys directly without checking.
	/// </summary>
	private Dictionary<RENDER_GROUP_TYPE, RenderUnitGroup> _renderUnitGroupDict;
	private ACMaterialModeConfig _acMatModConfig;
	private MaterialModConfig _petrifyMatMod;
	private MaterialModConfig _stoneCrackMatMod;
	private MAT_TYPE _curMatType;
	/// <summary>
	/// Scratch lists for CombineSkinnedObject, cleared at the start of each call rather than
	/// reallocated.
	/// </summary>
	private List<Renderer> _rendererList = new List<Renderer>();
	private List<Mesh> _meshList = new List<Mesh>();
	private List<CombineInstance> _combineInstances = new List<CombineInstance>();
	private List<Material> _newMatList = new List<Material>();
	private List<Transform> _bones = new List<Transform>();
	private List<Texture2D> _texureList = new List<Texture2D>();
	/// <summary>
	/// Scratch lists for ProcessGearMaterial; they are cleared only when the gear list passed in is
	/// non-empty.
	/// </summary>
	private List<Renderer> _grearRendererList = new List<Renderer>();
	private List<Mesh> _gearMeshList = new List<Mesh>();
	private List<GameObject> _gearObjList = new List<GameObject>();
	public Transform myTransform {
		get {
			return this._thisTransform;
		}
	}
	public GameObject ThisObject {
		get {
			return this._thisObject;
		}
	}
	/// <summary>
	/// Looked up as the direct child "shadow" in Awake and, failing that, as
	/// "node_others(Clone)/shadow" in Start, so it can still be null after both.
	/// </summary>
	public Transform _shadow {
		get;
		set;
	}
	/// <summary>
	/// Material IDs are the owner's LogName plus a suffix, so owners with different LogNames get
	/// different IDs.
	/// </summary>
	private string MatIDSkinned {
		get {
			return this._owner.LogName + "_skinned";
		}
	}
	private string MatIDSkinnedAtlas {
		get {
			return this._owner.LogName + "_skinned_atlas";
		}
	}
	private string MatIDArmorAtlas {
		get {
			return this._owner.LogName + "_armor_atlas";
		}
	}
	private string MatIDWeaponAtlas {
		get {
			return this._owner.LogName + "_weapon_atlas";
		}
	}
	public void ResetAgent() {
	}
	/// <summary>
	/// Order matters: _owner must be set before InitRenderUnit, which reads LogName to name the
	/// groups.
	/// </summary>
	public void InitAgent(EWObject owner) {
		this._owner = (owner as ActionController);
		this.InitRenderUnit();
		this._acMatModConfig = this._owner.ACDataConfig._matModConfig;
		this.CreateTempMatModConfig();
	}
	/// <summary>
	/// Builds the two modifier configs in code instead of reading them from _acMatModConfig. Each
	/// has one FLOAT_INSTANT parameter at index 0, and PetrifyProgress and StoneCrackProgress write
	/// into that parameter.
	/// </summary>
	private void CreateTempMatModConfig() {
		this._petrifyMatMod = new MaterialModConfig();
		this._petrifyMatMod._name = "petrify";
		this._petrifyMatMod._type = MAT_MOD_TYPE.PETRIFY;
		this._petrifyMatMod.priority = 10;
		MaterialParamConfig petrifyParam = new MaterialParamConfig();
		petrifyParam._name = "_PetrifyProgress";
		petrifyParam._type = MAT_PARAM_TYPE.FLOAT_INSTANT;
		this._petrifyMatMod._paramConfigList.Add(petrifyParam);
		this._stoneCrackMatMod = new MaterialModConfig();
		this._stoneCrackMatMod._name = "stonecrack";
		this._stoneCrackMatMod._type = MAT_MOD_TYPE.CRACK;
		this._stoneCrackMatMod.priority = 10;
		MaterialParamConfig crackParam = new MaterialParamConfig();
		crackParam._name = "_CrackProgress";
		crackParam._type = MAT_PARAM_TYPE.FLOAT_INSTANT;
		this._stoneCrackMatMod._paramConfigList.Add(crackParam);
	}
	private void Awake() {
		this._thisTransform = base.transform;
		this._thisObject = base.gameObject;
		this._shadow = base.transform.FindChild("shadow");
		this._rootBone = base.transform.FindChild("Bip001");
	}
	/// <summary>
	/// Runs after Awake, so the fallback path is tried only when the direct child was not found.
	/// </summary>
	private void Start() {
		if (this._shadow == null) {
			this._shadow = base.transform.FindChild("node_others(Clone)/shadow");
		}
	}
	/// <summary>
	/// Clears the units in all three groups before dropping the dictionary.
	/// </summary>
	private void OnDestroy() {
		this.ClearOldRenderUnitGroup();
		this._renderUnitGroupDict = null;
	}
	/// <summary>
	/// A second call returns early and keeps the existing groups and their units.
	/// </summary>
	public void InitRenderUnit() {
		if (this._renderUnitGroupDict != null) {
			return;
		}
		this._renderUnitGroupDict = new Dictionary<RENDER_GROUP_TYPE, RenderUnitGroup>();
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED] = new RenderUnitGroup(this._owner.LogName, RENDER_GROUP_TYPE.AC_SKINNED);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR] = new RenderUnitGroup(this._owner.LogName, RENDER_GROUP_TYPE.AC_ARMOR);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_WEAPON] = new RenderUnitGroup(this._owner.LogName, RENDER_GROUP_TYPE.AC_WEAPON);
	}
	/// <summary>
	/// Requires InitRenderUnit to have run, because the three keys are indexed directly.
	/// </summary>
	public void ClearOldRenderUnitGroup() {
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].ClearRenderUnit();
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].ClearRenderUnit();
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_WEAPON].ClearRenderUnit();
	}
	/// <summary>
	/// Merges several skinned part meshes into one new SkinnedMeshRenderer child that is bound to
	/// bones under _rootBone. Each part contributes a copied mesh as a CombineInstance (submesh 0
	/// only), its bone transforms found by name, and one new material for each shared material of
	/// its prefab renderer.
	/// </summary>
	public void CombineSkinnedObject(List<SkinnedObjectData> skinnedObjDataList) {
		this._rendererList.Clear();
		this._meshList.Clear();
		this._combineInstances.Clear();
		this._newMatList.Clear();
		this._bones.Clear();
		this._texureList.Clear();
		// Destroys the previously combined object, so repeated calls replace the body instead of
		// stacking a new one.
		if (this._skinnedMeshRenderer != null) {
			UnityEngine.Object.Destroy(this._skinnedMeshRenderer.gameObject);
			this._skinnedMeshRenderer = null;
		}
		GameObject gameObject = new GameObject("skinnedmesh");
		gameObject.layer = base.gameObject.layer;
		gameObject.transform.parent = base.transform;
		gameObject.transform.localPosition = Vector3.zero;
		this._skinnedMeshRenderer = gameObject.AddComponent<SkinnedMeshRenderer>();
		// Collects _rootBone and all its descendants once, so bone names can be matched by a
		// linear search.
		Transform[] componentsInChildren = this._rootBone.GetComponentsInChildren<Transform>();
		int materialIndex = 0;
		for (int i = 0; i < skinnedObjDataList.Count; i++) {
			SkinnedObjectData skinnedObjectData = skinnedObjDataList[i];
			GameObject meshPrefab = EWDataManager.Instance.LoadData(skinnedObjectData._skinnedMeshData._prefabAssetPath) as GameObject;
			SkinnedMeshRenderer skinnedRenderer = meshPrefab.GetComponent<SkinnedMeshRenderer>();
			Mesh mesh = EWDataManager.Instance.LoadData(skinnedObjectData._skinnedMeshData._meshAssetPath) as Mesh;
			// The combine uses the copy returned by CopyMesh, not the loaded mesh asset.
			Mesh meshCopy = MaterialManager.CopyMesh(mesh);
			CombineInstance combineInstance = default(CombineInstance);
			combineInstance.mesh = meshCopy;
			combineInstance.subMeshIndex = 0;
			this._combineInstances.Add(combineInstance);
			// Bones are appended part by part in each part's bone-name order. The first transform
			// with a matching name wins, and a name with no match adds nothing.
			for (int j = 0; j < skinnedObjectData._skinnedMeshData._boneNameList.Length; j++) {
				string boneName = skinnedObjectData._skinnedMeshData._boneNameList[j];
				for (int k = 0; k < componentsInChildren.Length; k++) {
					Transform bone = componentsInChildren[k];
					if (bone.name == boneName) {
						this._bones.Add(bone);
						break;
					}
				}
			}
			for (int l = 0; l < skinnedRenderer.sharedMaterials.Length; l++) {
				// materialIndex runs across all meshes, not per mesh. Two meshes with 2 and 1 materials give
				// IDs "_skinned_0", "_skinned_1" and "_skinned_2".
				string matID = this._owner.LogName + "_skinned_" + materialIndex;
				Material material = Singleton<MaterialManager>.Instance.CreateMaterial(matID, this._owner.ACSpawnConfig._defaultMaterialType);
				material.mainTexture = skinnedObjectData._texture;
				this._newMatList.Add(material);
				materialIndex++;
			}
			this._rendererList.Add(skinnedRenderer);
			this._meshList.Add(meshCopy);
			this._texureList.Add(skinnedObjectData._texture);
		}
		// The atlas path needs the global flag, the character's flag and at least one part. The
		// renderer then gets its material through a RenderUnit holding an atlas built from all
		// part meshes and textures.
		if (MaterialManager.skinnedAtlasEnabled && this._owner.ACSpawnConfig._needAtlasForSkinned && this._rendererList.Count > 0 && this._meshList.Count > 0) {
			MaterialUnit atlas = Singleton<MaterialManager>.Instance.GetAtlas(this.MatIDSkinnedAtlas, this._owner.ACSpawnConfig._defaultMaterialType, this._meshList, this._texureList, true);
			RenderUnit renderUnit = new RenderUnit(this._owner.LogName + "_skinned", this._skinnedMeshRenderer, atlas);
			this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].AddRenderUnit(renderUnit);
		}
		else {
			// Without an atlas, the renderer takes the per-part materials in creation order, and
			// no RenderUnit is added to the skinned group.
			this._skinnedMeshRenderer.sharedMaterials = this._newMatList.ToArray();
			for (int m = 0; m < this._skinnedMeshRenderer.sharedMaterials.Length; m++) {
			}
		}
		this._skinnedMeshRenderer.sharedMesh = new Mesh();
		this._skinnedMeshRenderer.gameObject.layer = LayerMask.NameToLayer("UNSTATIC_OBJ");
		// mergeSubMeshes is true only on the atlas path, so all parts collapse into one submesh
		// for the single atlas material; otherwise each part stays its own submesh. useMatrices is
		// false, so vertices keep their stored positions.
		this._skinnedMeshRenderer.sharedMesh.CombineMeshes(this._combineInstances.ToArray(), MaterialManager.skinnedAtlasEnabled && this._owner.ACSpawnConfig._needAtlasForSkinned, false);
		this._skinnedMeshRenderer.bones = this._bones.ToArray();
		// Clamps the height of the bounds center into 0..1 and keeps x and z. For example, a
		// center y of 1.7 becomes 1 and -0.2 becomes 0.
		Bounds localBounds = this._skinnedMeshRenderer.localBounds;
		localBounds.center = new Vector3(localBounds.center.x, Mathf.Clamp01(localBounds.center.y), localBounds.center.z);
		this._skinnedMeshRenderer.localBounds = localBounds;
	}
	/// <summary>
	/// Non-prefab characters are expected to have a skinned renderer; players and AI followers use
	/// the atlas material ID and everyone else uses the plain skinned ID. Prefab characters get a
	/// skinned unit only if they are AI enemies and a renderer is found, and that unit uses a copy
	/// built from the main texture only.
	/// </summary>
	public void ProcessSkinnedMesh() {
		if (!this._owner.IsPrefabAC) {
			this._skinnedMeshRenderer = this._owner.ThisObject.GetComponentInChildren<SkinnedMeshRenderer>();
			this._skinnedMeshRenderer.gameObject.layer = EW_CONST.LAYER_UNSTATIC_OBJ;
			string matID = (!this._owner.IsPlayer && !this._owner.IsAIFollower) ? this.MatIDSkinned : this.MatIDSkinnedAtlas;
			MaterialUnit materialCopy = Singleton<MaterialManager>.Instance.GetMaterialCopy(matID, this._owner.ACSpawnConfig._defaultMaterialType, this._skinnedMeshRenderer.sharedMaterial, false);
			RenderUnit renderUnit = new RenderUnit(this._owner.LogName + "_skinned", this._skinnedMeshRenderer, materialCopy);
			this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].AddRenderUnit(renderUnit);
		}
		else if (this._owner.IsAIEnemy) {
			this._skinnedMeshRenderer = this._owner.ThisObject.GetComponentInChildren<SkinnedMeshRenderer>();
			if (this._skinnedMeshRenderer != null) {
				MaterialUnit materialCopyMainTex = Singleton<MaterialManager>.Instance.GetMaterialCopyMainTex(this.MatIDSkinned, this._owner.ACSpawnConfig._defaultMaterialType, this._skinnedMeshRenderer.sharedMaterial.mainTexture, false);
				RenderUnit renderUnit2 = new RenderUnit(this._owner.LogName + "_skinned", this._skinnedMeshRenderer, materialCopyMainTex);
				this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].AddRenderUnit(renderUnit2);
				this._skinnedMeshRenderer.gameObject.layer = EW_CONST.LAYER_UNSTATIC_OBJ;
			}
		}
	}
	/// <summary>
	/// Interactive elements stop after the renderer snapshot, so they get no render units and
	/// _curMatType is left unchanged. For everyone else the order matters: skinned and gear units
	/// must exist before ProcessTexture rewrites their textures.
	/// </summary>
	public void ProcessAvatar() {
		this._renderers = base.GetComponentsInChildren<Renderer>();
		if (this._owner.IsAIInteractiveElement) {
			return;
		}
		this.ProcessSkinnedMesh();
		this.ProcessGear();
		this.ProcessTexture();
		this._curMatType = this._owner.ACSpawnConfig._defaultMaterialType;
	}
	/// <summary>
	/// Only prefab characters whose avatar LOD is at most LOD3 reload each unit's default main
	/// texture through EquipTexBuilder. The builder is then released and unused assets are
	/// unloaded, so the replaced textures can be freed.
	/// </summary>
	private void ProcessTexture() {
		if (!this._owner.IsPrefabAC) {
			return;
		}
		if (this._owner.ACSpawnConfig._avatarLOD <= AVATAR_LOD.LOD3) {
			foreach (RenderUnitGroup renderUnitGroup in this._renderUnitGroupDict.Values) {
				for (int i = 0; i < renderUnitGroup._renderUnitList.Count; i++) {
					RenderUnit renderUnit = renderUnitGroup._renderUnitList[i];
					// The cast yields null for textures that are not Texture2D, and that null is
					// passed on unchanged.
					Texture2D texture2D = renderUnit._defaultMatUnit._material.mainTexture as Texture2D;
					Texture2D mainTexture = Singleton<EquipTexBuilder>.Instance.LoadFromTexAsset(texture2D);
					renderUnit._defaultMatUnit._material.mainTexture = mainTexture;
				}
			}
			Singleton<EquipTexBuilder>.Instance.Release();
			Resources.UnloadUnusedAssets();
		}
	}
	/// <summary>
	/// Builds render units for all gear objects of one kind. An empty list returns before any
	/// scratch list is cleared. With createAtlas, every gear object that has a Renderer joins one
	/// unit; without it, each object gets its own unit named after its child renderer's object.
	/// </summary>
	private void ProcessGearMaterial<T>(RENDER_GROUP_TYPE renderUnitType, List<T> gearList, bool createAtlas) where T : EWEquipmentsBase {
		if (gearList.Count <= 0) {
			return;
		}
		this._grearRendererList.Clear();
		this._gearMeshList.Clear();
		this._gearObjList.Clear();
		for (int i = 0; i < gearList.Count; i++) {
			EWEquipmentsBase eWEquipmentsBase = gearList[i];
			this._gearObjList.AddRange(eWEquipmentsBase._gearObjList);
		}
		if (createAtlas) {
			for (int j = 0; j < this._gearObjList.Count; j++) {
				GameObject gameObject = this._gearObjList[j];
				Renderer gearRenderer = gameObject.GetComponent<Renderer>();
				MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
				// Only objects with a Renderer on themselves are used here, unlike the non-atlas
				// branch, which also searches children. Reading meshFilter.mesh returns Unity's
				// per-object mesh instance rather than the shared asset.
				if (gearRenderer) {
					gearRenderer.gameObject.layer = LayerMask.NameToLayer("UNSTATIC_OBJ");
					this._grearRendererList.Add(gearRenderer);
					this._gearMeshList.Add(meshFilter.mesh);
				}
			}
			// Any group other than AC_ARMOR is treated as weapon, for both the material ID and the
			// unit name.
			string matID = (renderUnitType != RENDER_GROUP_TYPE.AC_ARMOR) ? this.MatIDWeaponAtlas : this.MatIDArmorAtlas;
			if (!this._owner.IsPrefabAC) {
				// The material for the whole unit is copied from the first renderer under the
				// first gear's first object.
				Renderer firstRenderer = gearList[0]._gearObjList[0].GetComponentInChildren<Renderer>();
				Material sharedMaterial = firstRenderer.sharedMaterial;
				MaterialUnit materialCopy = Singleton<MaterialManager>.Instance.GetMaterialCopy(matID, this._owner.ACSpawnConfig._defaultMaterialType, sharedMaterial, false);
				string renderUnitName = (renderUnitType != RENDER_GROUP_TYPE.AC_ARMOR) ? "_weapon" : "_armor";
				RenderUnit renderUnit = new RenderUnit(this._owner.LogName + renderUnitName, this._grearRendererList, materialCopy);
				this._renderUnitGroupDict[renderUnitType].AddRenderUnit(renderUnit);
			}
			else {
				MaterialUnit atlas = Singleton<MaterialManager>.Instance.GetAtlas(matID, this._owner.ACSpawnConfig._defaultMaterialType, this._gearMeshList, this._grearRendererList, true);
				string renderUnitName2 = (renderUnitType != RENDER_GROUP_TYPE.AC_ARMOR) ? "_weapon" : "_armor";
				RenderUnit renderUnit2 = new RenderUnit(this._owner.LogName + renderUnitName2, this._grearRendererList, atlas);
				this._renderUnitGroupDict[renderUnitType].AddRenderUnit(renderUnit2);
			}
		}
		else {
			for (int k = 0; k < this._gearObjList.Count; k++) {
				GameObject gearObject = this._gearObjList[k];
				Renderer componentInChildren = gearObject.GetComponentInChildren<Renderer>();
				if (componentInChildren == null) {
					continue;
				}
				// This material ID is the renderer's object name with no LogName prefix, unlike
				// the atlas IDs.
				MaterialUnit materialCopyMainTex = Singleton<MaterialManager>.Instance.GetMaterialCopyMainTex(componentInChildren.gameObject.name, this._owner.ACSpawnConfig._defaultMaterialType, componentInChildren.sharedMaterial.mainTexture, false);
				string renderUnitName3 = (renderUnitType != RENDER_GROUP_TYPE.AC_ARMOR) ? "_weapon" : "_armor";
				RenderUnit renderUnit2 = new RenderUnit(this._owner.LogName + renderUnitName3 + "_" + componentInChildren.gameObject.name, componentInChildren, materialCopyMainTex);
				this._renderUnitGroupDict[renderUnitType].AddRenderUnit(renderUnit2);
				componentInChildren.gameObject.layer = LayerMask.NameToLayer("UNSTATIC_OBJ");
			}
		}
	}
	private void ProcessGear() {
		// Armor is processed before weapons, and each kind uses an atlas only when both the
		// MaterialManager flag and the character's config flag are set.
		this.ProcessGearMaterial<EWArmor>(RENDER_GROUP_TYPE.AC_ARMOR, this._owner.agtGear.CurArmorList, MaterialManager.armorAtlasEnabled && this._owner.ACSpawnConfig._needAtlasForArmor);
		this.ProcessGearMaterial<EWWeapon>(RENDER_GROUP_TYPE.AC_WEAPON, this._owner.agtGear.CurWeaponList, MaterialManager.weaponAtlasEnabled && this._owner.ACSpawnConfig._needAtlasForWeapon);
	}
	public void DisplayRenderer(bool show) {
		// Does nothing until ProcessAvatar has taken the snapshot.
		if (this._renderers == null) {
			return;
		}
		Renderer[] renderers = this._renderers;
		for (int i = 0; i < renderers.Length; i++) {
			Renderer renderer = renderers[i];
			renderer.enabled = show;
		}
	}
	public void SetChargeDisplay(float percent) {
	}
	public void UpdateShadowMatrix(Vector3 lightDir, float pointLight, Vector4 shadowRange) {
	}
	/// <summary>
	/// Applies the config to the body and armor groups only; weapons are left out, unlike the
	/// petrify and crack progress calls.
	/// </summary>
	private void StartMatMod(MaterialModConfig mod) {
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].StartMaterialModConfig(mod);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].StartMaterialModConfig(mod);
	}
	/// <summary>
	/// Fetches the shared config for the type. A positive duration is set as an override on that
	/// config and is not reset here; 0 keeps the configured duration.
	/// </summary>
	private void StartMatMod(MAT_MOD_TYPE type, float duration = 0f) {
		MaterialModConfig matModConfig = this._acMatModConfig.GetMatModConfig(type);
		if (duration > 0f) {
			matModConfig.SetOverrideDuration(duration);
		}
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].StartMaterialModConfig(matModConfig);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].StartMaterialModConfig(matModConfig);
	}
	private void StopMatMod(MAT_MOD_TYPE type) {
		MaterialModConfig matModConfig = this._acMatModConfig.GetMatModConfig(type);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].StopMaterialModConfig(matModConfig);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].StopMaterialModConfig(matModConfig);
	}
	public void PetrifyProgress(float perc) {
		// Clamps perc into 0..1, so 1.4 becomes 1, and stores it as the target value of the single
		// parameter before starting the modifier on all three groups.
		this._petrifyMatMod._paramConfigList[0]._valueGroupTo._floatValue = Mathf.Clamp01(perc);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].StartMaterialModConfig(this._petrifyMatMod);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].StartMaterialModConfig(this._petrifyMatMod);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_WEAPON].StartMaterialModConfig(this._petrifyMatMod);
	}
	public void StoneCrackProgress(float perc) {
		// Same pattern as PetrifyProgress, using the crack parameter: perc is clamped into 0..1
		// and the modifier is started on all three groups.
		this._stoneCrackMatMod._paramConfigList[0]._valueGroupTo._floatValue = Mathf.Clamp01(perc);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_SKINNED].StartMaterialModConfig(this._stoneCrackMatMod);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_ARMOR].StartMaterialModConfig(this._stoneCrackMatMod);
		this._renderUnitGroupDict[RENDER_GROUP_TYPE.AC_WEAPON].StartMaterialModConfig(this._stoneCrackMatMod);
	}
	public void SelectFlash(float duration = 0f) {
		this.StartMatMod(MAT_MOD_TYPE.SELECT, duration);
	}
	public void HurtFlash(float duration = 0f) {
		this.StartMatMod(MAT_MOD_TYPE.HURT, duration);
	}
	public void InvincibleFlash(float duration = 0f) {
		this.StartMatMod(MAT_MOD_TYPE.GOD, duration);
	}
	/// <summary>
	/// Loop modifiers get no duration override and run until StopMatMod is called with the same
	/// type.
	/// </summary>
	public void HurtFlashLoop(bool enable) {
		if (enable) {
			this.StartMatMod(MAT_MOD_TYPE.HURT_LOOP, 0f);
		}
		else {
			this.StopMatMod(MAT_MOD_TYPE.HURT_LOOP);
		}
	}
	public void InvincibleFlashLoop(bool enable) {
		if (enable) {
			this.StartMatMod(MAT_MOD_TYPE.GOD_LOOP, 0f);
		}
		else {
			this.StopMatMod(MAT_MOD_TYPE.GOD_LOOP);
		}
	}
	public void IceHurtColor(float duration) {
	}
	public MAT_TYPE CurMatType {
		get {
			return this._curMatType;
		}
	}
	/// <summary>
	/// Switches every group, weapons included, and records the type for CurMatType.
	/// </summary>
	private void ChangeMaterialAll(MAT_TYPE type) {
		foreach (RenderUnitGroup current in this._renderUnitGroupDict.Values) {
			current.ChangeMaterial(type);
		}
		this._curMatType = type;
	}
	public void MatFXStoneCrack() {
		this.ChangeMaterialAll(MAT_TYPE.DEFAULT_STONECRACK);
	}
	public void MatFXPetrify() {
		this.ChangeMaterialAll(MAT_TYPE.DEFAULT_PETRIFY);
	}
	/// <summary>
	/// A configured pre-birth material takes priority and runs its own optional modifier; the
	/// regular initial modifier is used only when there is no pre-birth material.
	/// </summary>
	public void MatFXSpawn() {
		if (this._owner.ACSpawnConfig._changeMatBeforeBorn) {
			this.ChangeMaterialAll(this._owner.ACSpawnConfig._matBeforeBorn);
			if (this._owner.ACSpawnConfig._matInitModBeforeBorn != null) {
				this.StartMatMod(this._owner.ACSpawnConfig._matInitModBeforeBorn);
			}
		}
		else if (this._owner.ACSpawnConfig._matInitMod != null) {
			this.StartMatMod(this._owner.ACSpawnConfig._matInitMod);
		}
	}
	public void MatFXDespawn() {
		// The despawn modifier starts only when a material change is configured and the modifier
		// exists with a type other than NONE.
		if (this._owner.ACDespawnConfig._changeMatWhenDespawn) {
			this.ChangeMaterialAll(this._owner.ACDespawnConfig._fxMatType);
			if (this._owner.ACDespawnConfig._fxMatMod != null && this._owner.ACDespawnConfig._fxMatMod._type != MAT_MOD_TYPE.NONE) {
				this.StartMatMod(this._owner.ACDespawnConfig._fxMatMod);
			}
		}
	}
	public void ResetDefaultMaterial() {
		foreach (RenderUnitGroup current in this._renderUnitGroupDict.Values) {
			current.ResetMaterial();
		}
		// Restores the recorded type to the spawn default after every group has reset its
		// material.
		this._curMatType = this._owner.ACSpawnConfig._defaultMaterialType;
	}
	/// <summary>
	/// Compares class strings exactly and case-sensitively, so any other value, for example
	/// "Warrior", falls back to DEFAULT.
	/// </summary>
	private MAT_TYPE GetClassEvilMatType() {
		MAT_TYPE result = MAT_TYPE.DEFAULT;
		if (this._owner.ACBasicConfig._class == "warrior") {
			result = MAT_TYPE.EVIL_WARRIOR;
		}
		else if (this._owner.ACBasicConfig._class == "assassin") {
			result = MAT_TYPE.EVIL_ASSASSIN;
		}
		else if (this._owner.ACBasicConfig._class == "mage") {
			result = MAT_TYPE.EVIL_MAGE;
		}
		return result;
	}
	/// <summary>
	/// Entering the form scales warriors to 1.2 on every axis and applies the class material.
	/// Leaving it sets the scale to 1 for any class and restores the default material.
	/// AdvanceEffectMgr rage mode is toggled only for the local player.
	/// </summary>
	public void MatFXChageForm(bool enable) {
		if (this._owner.IsLocalPlayer) {
			Singleton<AdvanceEffectMgr>.Instance.SetRageModeEnabled(enable);
		}
		this._owner.ThisTransform.localScale = ((enable && this._owner.ACBasicConfig._class == "warrior") ? new Vector3(1.2f, 1.2f, 1.2f) : Vector3.one);
		if (enable) {
			MAT_TYPE classEvilMatType = this.GetClassEvilMatType();
			this.ChangeMaterialAll(classEvilMatType);
		}
		else {
			this.ResetDefaultMaterial();
		}
	}
}
