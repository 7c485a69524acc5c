/*
 * Groups the RenderUnits of one object and fans material changes and mod configs out to all of
 * them. It remembers the active mod config, so that a new config is accepted or refused by type
 * and priority and stop requests can be limited to the active type.
 */
using System.Collections.Generic;
using UnityEngine;

public class RenderUnitGroup {
    public string               _objID;                             // 类物件标识符
    public RENDER_GROUP_TYPE    _type;                              // 组类型：角色/物件
    public List<RenderUnit>     _renderUnitList;                    // 渲染单元列表
    public MaterialModConfig    _curMatModConfig;

    public RenderUnitGroup(string objID, RENDER_GROUP_TYPE type) {
        _objID = objID;
        _type = type;
        _renderUnitList = new List<RenderUnit>();
    }

    #region Logger

    private void LogDebug(string format, params object[] args) {
        MaterialManager.Logger.Debug(format, args);
    }

    #endregion

    public string LogName {
        get { return "rug<" + _objID + "_" + _type + ">"; }
    }

    public void AddRenderUnit(RenderUnit renderUnit) {
        _renderUnitList.Add(renderUnit);
    }

    public void RemoveRenderUnit(RenderUnit renderUnit) {
        _renderUnitList.Remove(renderUnit);
    }

    public void ClearRenderUnit() {
        // Each unit unregisters from its material units before the list is emptied, so those units
        // can be marked unused.
        var count = _renderUnitList.Count;
        for (int i = 0; i < count; i++) {
            var renderUnit = _renderUnitList[i];
            renderUnit.ClearRenderers();
        }
        _renderUnitList.Clear();
    }

    public void ChangeMaterial(MAT_TYPE matType) {
        var count = _renderUnitList.Count;
        for (int i = 0; i < count; i++) {
            var renderUnit = _renderUnitList[i];
            renderUnit.ChangeMaterial(matType);
        }
    }

    public void ResetMaterial() {
        // reset mat mod
        _curMatModConfig = null;
        // reset render unit
        var count = _renderUnitList.Count;
        for (int i = 0; i < count; i++) {
            var renderUnit = _renderUnitList[i];
            renderUnit.ResetMaterial();
        }
    }

    public void StartMaterialModConfig(MaterialModConfig config) {
        // A refused config changes nothing, and the active config stays.
        if (CheckMaterialModConfig(config)) {
            _curMatModConfig = config;
            var count = _renderUnitList.Count;
            for (int i = 0; i < count; i++) {
                var renderUnit = _renderUnitList[i];
                renderUnit.StartMaterialModConfig(config);
            }
        }
    }

    public void StopMaterialModConfig(MaterialModConfig config = null) {
        // No config, no current config, or a matching type stops every unit; another type leaves
        // them running. _curMatModConfig is cleared only when the units stop.
        if (config == null || _curMatModConfig==null || config._type == _curMatModConfig._type) {
            _curMatModConfig = null;
            // GUN 5907 : reset all sub material
            var count = _renderUnitList.Count;
            for (int i = 0; i < count; i++) {
                var renderUnit = _renderUnitList[i];
                renderUnit.StopMaterialModConfig();
            }
        }
    }

    private bool CheckMaterialModConfig(MaterialModConfig config) {

        // Accepts when nothing is active, the type matches, or the new priority is at least the
        // active one. Example: an active priority of 3 accepts 3 or 5 but refuses 2.
        if (_curMatModConfig == null || _curMatModConfig._type == config._type) {
            return true;
        } else if(_curMatModConfig.priority <= config.priority) {
            return true;
        }
        // 优先级高于新的配置的话
        return false;
    }
}
