/*
 * Wraps one Material together with the parameter configs its type allows, and tracks which
 * RenderUnits currently use it. Adding or removing render units tells MaterialManager when the
 * unit becomes unused or used again. Mod configs are applied by matching parameter names.
 * StartMaterialModConfig stops every parameter, then starts those named in the config. Update
 * advances the valid parameters each frame when MaterialManager updates the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialUnit {
    public string           _id;
    public Material         _material;

    private MaterialTypeConfig      _matTypeConfig;
    private List<RenderUnit>        _renderUnitList;
    // 当前参数配置列表
    private List<MaterialParamConfig>      _paramConfigList;
    private int                       _paramConfigListCount;

    /// <summary>
    /// Without a type config no parameter configs are made, so mod configs, Update and Stop do
    /// nothing; ResetMaterial needs a type config.
    /// </summary>
    public MaterialUnit(string id, Material material) {
        _id = id;
        _material = material;
        _renderUnitList = new List<RenderUnit>();
        InitParamConfigList();
    }

    public MaterialUnit(string id, Material material, MaterialTypeConfig config) {
        _id = id;
        _material = material;
        _matTypeConfig = config;
        _renderUnitList = new List<RenderUnit>();
        InitParamConfigList();
    }

    #region Logger

    private void LogDebug(string format, params object[] args) {
        MaterialManager.Logger.Debug(format, args);
    }

    #endregion

    public string LogName {
        get { return "mu<" + _id + ">"; }
    }

    /// <summary>
    /// 根据材质类型的有效参数属性列表初始化参数配置类列表
    /// </summary>
    private void InitParamConfigList() {
        // Makes one config per valid property name, in the listed order, each given the material
        // through Init.
        _paramConfigList = new List<MaterialParamConfig>();
        if (_matTypeConfig != null && _matTypeConfig._validProperties != null) {
            var count = _matTypeConfig._validProperties.Length;
            for (int i = 0; i < count; i++) {
                var matParamConfig = new MaterialParamConfig();
                matParamConfig._name = _matTypeConfig._validProperties[i];
                matParamConfig.Init(_material);
                _paramConfigList.Add(matParamConfig);
            }
            _paramConfigListCount = _paramConfigList.Count;
        }
    }

    public void AddRenderUnit(RenderUnit renderUnit) {
        if (!_renderUnitList.Contains(renderUnit)) {
            _renderUnitList.Add(renderUnit);
            CheckCountAndMark();
        }
    }

    public void RemoveRenderUnit(RenderUnit renderUnit) {
        if (_renderUnitList.Contains(renderUnit)) {
            _renderUnitList.Remove(renderUnit);
            CheckCountAndMark();
        }
    }

    private void CheckCountAndMark() {
        // Marks only on transitions: a count of 0 marks the unit unused, and a count of 1 marks it
        // used. Counts above 1 change nothing. A null MaterialManager.Instance skips marking.
        if (MaterialManager.Instance != null) {
            if (_renderUnitList.Count == 0) {
                MaterialManager.Instance.MarkMatUnitUnused(this);
            } else if (_renderUnitList.Count == 1) {
                MaterialManager.Instance.MarkMatUnitUsed(this);
            }
        }
    }

    public void ResetMaterial() {
        // Applies the type's reset config through StartMaterialModConfig, so every parameter is
        // stopped first.
        StartMaterialModConfig(_matTypeConfig._resetConfig);
    }

    public void StartMaterialModConfig(MaterialModConfig config) {
        // GUN 5907 : reset all sub material
        StopMaterialModConfig();
        // Parameters absent from this config stay stopped; names in the config that this type does
        // not list are ignored.
        var count = config._paramConfigList.Count;
        for (int i = 0; i < count; i++) {
            var configParam = config._paramConfigList[i];
            var currentParam = GetMatParamConfig(configParam._name);
            if (currentParam != null) {
                currentParam.Start(configParam);
            }
        }
    }

    public void StopMaterialModConfig() {
        // GUN 5907 : reset all sub material
        for (int i = 0; i < _paramConfigListCount; i++) {
            _paramConfigList[i].Stop();
        }
    }

    public void Update() {
        for (int i = 0; i < _paramConfigListCount; i++) {
            var data = _paramConfigList[i];
            // Only parameters reporting Valid are advanced.
            if (data.Valid) {
                data.Update();
            }
        }
    }

    private MaterialParamConfig GetMatParamConfig(string paramName) {
        MaterialParamConfig param = null;
        // Returns the first config with a matching name, or null.
        for (int i = 0; i < _paramConfigListCount; i++) {
            if (_paramConfigList[i]._name == paramName) {
                param = _paramConfigList[i];
                break;
            }
        }
        return param;
    }
}
