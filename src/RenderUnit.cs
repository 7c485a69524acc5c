/*
 * Binds one or more Renderers to a current MaterialUnit, starting from a default unit it can
 * return to. Each renderer's sharedMaterial is set to the current unit's material when the
 * renderer is added and again whenever the material changes. The render unit registers itself with
 * each MaterialUnit it uses, so MaterialManager can tell which units are still in use.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderUnit {

    public string               _id;
    public List<Renderer>       _rendererList;
    public MaterialUnit         _defaultMatUnit;
    public MaterialUnit         _curMatUnit;
    public RenderUnit(string id, Renderer renderer, MaterialUnit defaultMatUnit) {
        _id = id;
        _rendererList = new List<Renderer>();
        _defaultMatUnit = defaultMatUnit;
        _defaultMatUnit.AddRenderUnit(this);
        // Only this single-renderer constructor resets the default material's parameters; the list
        // and array constructors do not.
        _defaultMatUnit.ResetMaterial();
        _curMatUnit = _defaultMatUnit;
        AddRenderer(renderer);
    }

    public RenderUnit(string id, List<Renderer> rendererList, MaterialUnit defaultMatUnit) {
        _id = id;
        _rendererList = new List<Renderer>();
        _defaultMatUnit = defaultMatUnit;
        _defaultMatUnit.AddRenderUnit(this);
        _curMatUnit = _defaultMatUnit;
        AddRenderers(rendererList);
    }

    public RenderUnit(string id, Renderer[] rendererArray, MaterialUnit defaultMatUnit) {
        _id = id;
        _rendererList = new List<Renderer>();
        _defaultMatUnit = defaultMatUnit;
        _defaultMatUnit.AddRenderUnit(this);
        _curMatUnit = _defaultMatUnit;
        var count = rendererArray.Length;
        for (int i = 0; i < count; i++) {
            AddRenderer(rendererArray[i]);
        }
    }

    #region Logger

    private void LogDebug(string format, params object[] args) {
        MaterialManager.Logger.Debug(format, args);
    }

    #endregion

    public string LogName {
        get { return "ru<" + _id +">"; }
    }

    public void AddRenderer(Renderer renderer) {
        // The renderer takes the current material at once; adding the same renderer twice lists it
        // twice.
        renderer.sharedMaterial = _curMatUnit._material;
        _rendererList.Add(renderer);
    }

    public void AddRenderers(List<Renderer> rendererList) {
        var count = rendererList.Count;
        for (int i = 0; i < count; i++) {
            AddRenderer(rendererList[i]);
        }
    }

    public void RemoveRenderer(Renderer renderer) {
        // Removal leaves the renderer's sharedMaterial as it is.
        _rendererList.Remove(renderer);
    }

    public void ClearRenderers() {
        // Unregisters from both the default and the current unit so either can be marked unused;
        // the renderers keep their material.
        _defaultMatUnit.RemoveRenderUnit(this);
        if (_curMatUnit != _defaultMatUnit) {
            _curMatUnit.RemoveRenderUnit(this);
        }
        _rendererList.Clear();
    }

    public void ChangeMaterial(MAT_TYPE matType) {
        // The id joins the current material name, this unit's id and the type, so repeating the
        // request reuses the pooled unit. Example: material body, id arm and type T give
        // body_arm_mod_T.
        var nextMatID = _curMatUnit._material.name + "_" + _id + "_mod_" + matType;
        var nextMatUnit = MaterialManager.Instance.GetMaterialCopyMainTex(nextMatID, matType, _curMatUnit._material.mainTexture);
        
        ChangeMaterial(nextMatUnit);
    }

    public void ChangeMaterial(MaterialUnit nextMatUnit) {
        // The new unit is registered before the old one is removed, so switching to the same unit
        // never drops its count to zero. The material is reset after the renderers switch.
        nextMatUnit.AddRenderUnit(this);
        _curMatUnit.RemoveRenderUnit(this);
        _curMatUnit = nextMatUnit;
        var count = _rendererList.Count;
        for (int i = 0; i < count; i++) {
            var renderer = _rendererList[i];
            renderer.sharedMaterial = _curMatUnit._material;
        }

        _curMatUnit.ResetMaterial();
    }

    public void ResetMaterial() {
        // Returning to the default also resets its parameters through ChangeMaterial.
        ChangeMaterial(_defaultMatUnit);
    }

    public void StartMaterialModConfig(MaterialModConfig config) {
        _curMatUnit.StartMaterialModConfig(config);
    }

    public void StopMaterialModConfig() {
        _curMatUnit.StopMaterialModConfig();
    }
}
