/*
 * Runs a timed life-drain attack that tethers the owner to its minions and moves their health to
 * the owner. InitAgent builds the tether once, with one bond slot per child of the spawned prefab.
 * AttackEnter binds minions to those slots and puts them into the LIFEDRAINED state. Each
 * AttackUpdate redraws the beams and drains health on a fixed cooldown. The attack ends when the
 * duration runs out or no bonded minion is left in that state, and AttackQuit knocks the survivors
 * down.
 */
using UnityEngine;

/// <summary>
/// One bond slot. It links a drained minion, the belt node the beam aims at, and the child tether
/// object with its line renderers.
/// </summary>
public class LifeDrainInfo
{
    public ActionController _minion;
    public Transform _bondPos;
    public GameObject _bondObj;
    public LineRenderer[] _lineRenderers;

    /// <summary>
    /// Frees the slot and hides its beam but keeps the renderers for reuse, so _bondObj must
    /// already be set; InitAgent sets it for every slot.
    /// </summary>
    public void Reset()
    {
        _minion = null;
        _bondPos = null;
        _bondObj.SetActive(false);
    }
}
public class AttackMinionLifeDrain : AttackBase
{
    /// <summary>
    /// Seconds left in the current drain. AttackEnter starts it at _lastTime.
    /// </summary>
    protected float _lastTimer = 0f;
    public float _lastTime = 10f;

    public float _drainCD = 1f;
    /// <summary>
    /// Starts at zero in AttackEnter, so the first update drains at once.
    /// </summary>
    protected float _drainCDTimer = 0f;

    /// <summary>
    /// Fraction of a minion's max HP taken on each drain tick.
    /// </summary>
    public float _drainHPPerc = 0.1f;

    public GameObject _drainBondPrefab;
    protected GameObject _drainBondObj;
    protected ActionController _localPlayer;

    /// <summary>
    /// World distance covered by one texture repeat on a beam.
    /// </summary>
    public float _lineTexTilingPercDist = 0.1f;
    protected LifeDrainInfo[] _lifeDrainInfos;

    protected AIMedusa _ownerMedusa
    {
        get
        {
            return this._owner as AIMedusa;
        }
    }

    public override void InitAgent(EWObject owner)
    {
        base.InitAgent(owner);
        // The null check makes the setup below run only once per instance, even if InitAgent is
        // called again.
        if (_drainBondObj == null)
        {
            _drainBondObj = GameObject.Instantiate(_drainBondPrefab) as GameObject;
            GameObject head = Utils.GetNode("node_head", _ownerAC.ThisObject);
            _drainBondObj.transform.parent = head.transform;
            _drainBondObj.transform.localPosition = Vector3.zero;
            _drainBondObj.transform.localRotation = Quaternion.identity;

            // Each direct child of the prefab becomes one slot, so the child count caps how many
            // minions can be drained at once.
            int count = _drainBondObj.transform.childCount;
            _lifeDrainInfos = new LifeDrainInfo[count];
            for (int i = 0; i < count; i++)
            {
                Transform child = _drainBondObj.transform.GetChild(i);
                _lifeDrainInfos[i] = new LifeDrainInfo();
                _lifeDrainInfos[i]._bondObj = child.gameObject;
                _lifeDrainInfos[i]._lineRenderers = child.GetComponentsInChildren<LineRenderer>();
            }
            _drainBondObj.SetActive(false);
            // The local player is captured once here and later used as the reference point for
            // sorting minions.
            _localPlayer = ActionControllerManager.Instance.GetSelfPlayer();
        }
    }

    private int SortMinionByDistToPlayer(ActionController a, ActionController b)
    {
        float distA = Vector3.Distance(a.ThisTransform.position, _localPlayer.ThisTransform.position);
        float distB = Vector3.Distance(b.ThisTransform.position, _localPlayer.ThisTransform.position);
        // Orders minions from farthest to nearest. The cast truncates, so distances 7.9 and 7.2
        // give (int)(-0.7) = 0 and count as equal.
        return (int)(distB - distA);
    }
    public override void AttackEnter()
    {
        base.AttackEnter();

        _ownerAC.agtAnim.LoopCountEnabled = true;

        _lastTimer = _lastTime;
        for (int i = 0; i < _lifeDrainInfos.Length; i++)
        {
            LifeDrainInfo item = _lifeDrainInfos[i];
            item.Reset();
        }
        // With no minions the attack ends at once. If the random count comes out as zero, no slot
        // is filled, and the first update ends the attack.
        if (_owner.MinionList.Count > 0)
        {
            _owner.MinionList.Sort(SortMinionByDistToPlayer);
            FinalPhaseConfig cfg = _ownerMedusa.CurFinalPhaseConfig;
            int lifedrainCount = cfg.GetRandomSkillMinionCount();
            // Capped by the minion list size. Minions past the number of slots are skipped and
            // never change state.
            lifedrainCount = Mathf.Min(lifedrainCount, _owner.MinionList.Count);
            if (lifedrainCount > 0)
            {
                for (int i = 0; i < lifedrainCount; i++)
                {
                    ActionController minion = _owner.MinionList[i];
                    if (i < _lifeDrainInfos.Length)
                    {
                        _lifeDrainInfos[i]._minion = minion;
                        _lifeDrainInfos[i]._bondPos = Utils.GetNode("node_belt", minion.ThisObject).transform;
                        _lifeDrainInfos[i]._bondObj.SetActive(true);

                        // Putting the minion into LIFEDRAINED is what keeps it bonded, because
                        // AttackUpdate frees any slot whose minion leaves that state.
                        minion.agtAI.SetNextState(AIAgent.STATE.LIFEDRAINED);

                    }
                }
                _drainBondObj.SetActive(true);
            }
        }
        else
        {
            //should not be here.
            AttackEnd();
        }
        _drainCDTimer = 0;
    }

    public override void AttackQuit()
    {
        base.AttackQuit();

        for (int i = 0; i < _lifeDrainInfos.Length; i++)
        {
            LifeDrainInfo item = _lifeDrainInfos[i];
            if (item._minion != null && item._minion.IsAlive)
            {
                // Each live bonded minion is knocked down, pushed along the line from the owner to
                // the minion.
                item._minion.agtAI.agtHurt.CurHitType = EW_HIT_TYPE.DOWN;
                item._minion.agtAI.agtHurt.HitDirection = item._minion.ThisTransform.position - _ownerAC.ThisTransform.position;
                item._minion.agtAI.SetNextState(AIAgent.STATE.HURT);
            }
            item.Reset();
        }
        _drainBondObj.SetActive(false);

        _ownerAC.agtAnim.LoopCountEnabled = false;
    }

    public override void AttackUpdate()
    {
        base.AttackUpdate();

        if (_lastTimer > 0)
        {
            _lastTimer -= Time.deltaTime;
            if (_drainCDTimer > 0)
            {
                _drainCDTimer -= Time.deltaTime;
            }

            int stillAliveMinion = 0;
            for (int i = 0; i < _lifeDrainInfos.Length; i++)
            {
                LifeDrainInfo item = _lifeDrainInfos[i];
                ActionController minion = item._minion;
                if (minion != null)
                {
                    // Because && binds tighter than ||, this is true when the minion is alive and
                    // currently LIFEDRAINED, or whenever its next state is LIFEDRAINED.
                    if (minion.IsAlive && minion.agtAI.AIStateAgent.CurrentStateID == AIAgent.STATE.LIFEDRAINED || minion.agtAI.AIStateAgent.NextStateID == AIAgent.STATE.LIFEDRAINED)
                    {
                        Vector3 dir = minion.ThisTransform.position - _ownerAC.ThisTransform.position;
                        // The owner turns to face each kept minion in slot order, so the last kept
                        // slot decides the facing for this frame.
                        _ownerAC.ACRotateTo(dir, -1, true);

                        for (int j = 0; j < item._lineRenderers.Length; j++)
                        {
                            LineRenderer lr = item._lineRenderers[j];
                            float dist = Vector3.Distance(_drainBondObj.transform.position, item._bondPos.transform.position);
                            lr.SetPosition(1, _drainBondObj.transform.InverseTransformPoint(item._bondPos.transform.position));
                            // Horizontal tiling is the distance divided by the tile length, so 5
                            // units at 0.1 gives 50 repeats. The material is shared, so every
                            // renderer using it changes.
                            lr.sharedMaterial.mainTextureScale = new Vector2(dist / (_lineTexTilingPercDist), lr.sharedMaterial.mainTextureScale.y);
                        }

                        if (_drainCDTimer <= 0)
                        {
                            // For example, a max HP of 500 at 0.1 drains 50 each tick. The minion
                            // loses that much and the owner gains the same amount.
                            int hpDrain = (int)(minion._attrHP.CurMaxValue * _drainHPPerc);
                            minion.ACReduceHP(hpDrain, true, false, false, false, false);
                            if (!minion.IsAlive)
                            {
                                minion.agtAI.GotoDead();
                            }
                            _ownerAC.ACIncreaseHP(hpDrain);
                        }
                        stillAliveMinion++;
                    }
                    else
                    {
                        item.Reset();
                    }
                }
            }

            // The cooldown resets only after all slots are handled, so every bonded minion drains
            // on the same frame.
            if (_drainCDTimer <= 0)
            {
                _drainCDTimer = _drainCD;
            }

            if (stillAliveMinion == 0)
            {
                AttackEnd();
            }
        }
        else
        {
            AttackEnd();
        }
    }

    public override void AnimEventLifeDrain()
    {
        _owner.LifeDrain();
    }

    protected override void AniOver()
    {
        // Replays the attack animation with no blend, so it keeps looping until the timer or the
        // minions end the attack.
        _ownerAC.ACPlayAnimation(_attackAniCode, 0f);
    }
}
