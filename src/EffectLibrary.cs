using UnityEngine;

/// <summary>
/// Central access point for pooled visual effects: it holds one prefab Transform per effect,
/// creates a pool for each in InitObjectPool, and exposes one spawn method per effect. Most spawn
/// methods also parent the new object to the shared _camera transform, fix its depth or facing, and
/// play a sound.
/// </summary>
public class EffectLibrary
{
    /// <summary>
    /// Prefabs for the horizontal and vertical beam effects, spawned by PlaySpecialParticleH and
    /// PlaySpecialParticleV. Like every prefab field here, they stay null until InitObjectPool runs
    /// and become null again after Clear.
    /// </summary>
    private Transform _specialParticleH;
    private Transform _specialParticleV;

    /// <summary>
    /// The T and double-T prefabs load the small and large whirlpool assets, not anything named T.
    /// </summary>
    private Transform _specialParticleT;
    private Transform _specialParticleDoubleT;

    /// <summary>
    /// Three-in-a-row line effects; each has a pool of one entry.
    /// </summary>
    private Transform _horizontalEffect;
    private Transform _verticalEffect;

    /// <summary>
    /// _specialFiveRotate is spawned by PlayFiveRotate; _specialFive2 loads the lightning beam
    /// asset and is moved by a tween in PlayFive2.
    /// </summary>
    private Transform _specialFiveRotate;
    private Transform _specialFive2;

    /// <summary>
    /// Warning and moment-flash prefabs; only the warning one is returned to callers, while the
    /// moment flash is placed and kept by this class.
    /// </summary>
    private Transform _warningEffect;
    private Transform _momentFlashEffect;

    /// <summary>
    /// Loaded from the DisColorEffect asset and returned by PlayDisColorEffect without reparenting.
    /// </summary>
    private Transform _disColorEffect;

    /// <summary>
    /// Time-bomb related effects (explosion and dispersal) plus a generic flash, each played at
    /// depth 4 under _camera.
    /// </summary>
    private Transform _explosionEffect;
    private Transform _dispersedEffect;
    private Transform _flashEffect;

    /// <summary>
    /// Obstacle and highlight prefabs. _cage loads ChainCollapseEffect, _quickSandInflux and
    /// _quickSandDis load the silt influx and disappear assets, and _choseParticle loads
    /// MarqueeEffect.
    /// </summary>
    private Transform _blueEdge;
    private Transform _YellowEdge;
    private Transform _crackIce;
    private Transform _cage;
    private Transform _quickSandInflux;
    private Transform _quickSandDis;
    private Transform _crackStone;
    private Transform _tileDestroy;
    private Transform _choseParticle;

    /// <summary>
    /// Parent for almost every spawned effect. It is fetched from GetFontTool in InitObjectPool, so
    /// spawns before that call, or after Clear, get a null parent.
    /// </summary>
    private Transform _camera;

    /// <summary>
    /// Role effects loaded from the RoleFx folder. Note that _princessBeHitEffect loads the
    /// BeAngerEffect asset.
    /// </summary>
    private Transform _flameMagicEffect;
    private Transform _frozenMagicEffect;
    private Transform _magicAttackEffect;
    private Transform _attackAdvancedEffect;
    private Transform _bePoisonedEffect;
    private Transform _beLightingedEffect;
    private Transform _princessBeHitEffect;
    private Transform _starDropEffect;
    private Transform _resurrectionEffect;
    private Transform _angerMagicEffect;
    private Transform _poisonMagicEffect;
    private Transform _fireEffect;
    private Transform _frozenEffect;
    /// <summary>
    /// Item prefabs whose assets differ from the field names: _magicStick loads GlowEffect,
    /// _swappingItem loads WaveEffect and _hammer loads GatherEnergyEffect.
    /// </summary>
    private Transform _magicStick;
    private Transform _swappingItem;
    private Transform _hammer;

    /// <summary>
    /// UI effects loaded from the UIFx folder; the left beam pool is the largest at 18 entries.
    /// </summary>
    private Transform _leftBeamEffect;

    private Transform _starsShineEffect;

    private Transform _flickerEffect;

    private Transform _remindEffect;

    /// <summary>
    /// Shared instance built lazily by GetInstance and dropped by Clear.
    /// </summary>
    private static EffectLibrary instance = null;

    /// <summary>
    /// Creates the instance on first use only; the new instance has no prefabs until InitObjectPool
    /// is called on it.
    /// </summary>
    public static EffectLibrary GetInstance()
    {
        if (instance == null)
        {
            instance = new EffectLibrary();
        }
        return instance;
    }

    /// <summary>
    /// Loads each prefab and immediately creates its pool, passing a per-effect count as the second
    /// argument to ObjectPoolManager.New. This must run before any spawn method, because every
    /// spawn method reads these fields. If it runs twice, New is called again with the same
    /// prefabs.
    /// </summary>
    public void InitObjectPool()
    {
        // The camera transform is fetched first so it is ready before any effect can be spawned
        // and parented to it.
        _camera = GetFontTool.GetInstance().GetTransform();
        _tileDestroy = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/CrushEffect");
        ObjectPoolManager.New(_tileDestroy, 10);

        _specialParticleH = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/HorizontalBeamEffect");
        ObjectPoolManager.New(_specialParticleH, 8);

        _specialParticleV = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/VerticalBeamEffect");
        ObjectPoolManager.New(_specialParticleV, 8);

        _specialParticleT = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/SmallWhirlpoolEffect");
        ObjectPoolManager.New(_specialParticleT, 10);

        _specialParticleDoubleT = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/LargeWhirlpoolEffect");
        ObjectPoolManager.New(_specialParticleDoubleT, 1);

        _specialFiveRotate = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/FiveRotateEffect");
        ObjectPoolManager.New(_specialFiveRotate, 1);

        _specialFive2 = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/LightningBeamEffect");
        // The lightning beam pool gets 15 entries, the most of any tile effect, which fits
        // PlayFive2 spawning one beam per call and being called once per target.
        ObjectPoolManager.New(_specialFive2, 15);

        _horizontalEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/HorizontalThreeEffect");
        ObjectPoolManager.New(_horizontalEffect, 1);

        _verticalEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/VerticalThreeEffect");
        ObjectPoolManager.New(_verticalEffect, 1);
        
        _crackIce = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/IceBurstEffect");
        ObjectPoolManager.New(_crackIce, 10);

        _crackStone = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/RockBreakEffect");
        ObjectPoolManager.New(_crackStone, 10);

        _cage = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/ChainCollapseEffect");
        ObjectPoolManager.New(_cage, 10);

        _quickSandInflux = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/SiltInfluxEffect");
        ObjectPoolManager.New(_quickSandInflux, 1);

        _quickSandDis = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/SiltDisappearEffect");
        ObjectPoolManager.New(_quickSandDis, 10);

        _explosionEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/ExplosionEffect"); 
        ObjectPoolManager.New(_explosionEffect, 1);

        _dispersedEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/DispersedEffect");
        ObjectPoolManager.New(_dispersedEffect, 10);

        _flashEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/FlashEffect");
        ObjectPoolManager.New(_flashEffect, 10);

        _momentFlashEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/MomentFlashEffect"); 
        ObjectPoolManager.New(_momentFlashEffect, 8);

        _disColorEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/DisColorEffect");
        ObjectPoolManager.New(_disColorEffect, 5);

        _warningEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/WarningEffect");
        ObjectPoolManager.New(_warningEffect, 10);

        _blueEdge = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/BlueEdgeEffect");
        ObjectPoolManager.New(_blueEdge, 8);

        _YellowEdge = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/YellowEdgeEffect");
        ObjectPoolManager.New(_YellowEdge, 8);

        // Every role effect gets a pool of two entries.
        _flameMagicEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/FlameMagicEffect");
        ObjectPoolManager.New(_flameMagicEffect, 2);

        _frozenMagicEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/FrozenMagicEffect");
        ObjectPoolManager.New(_frozenMagicEffect, 2);

        _magicAttackEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/MagicAttackEffect");
        ObjectPoolManager.New(_magicAttackEffect, 2);

        _attackAdvancedEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/AttackAdvancedEffect");
        ObjectPoolManager.New(_attackAdvancedEffect, 2);

        _bePoisonedEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/BePoisoningEffect");
        ObjectPoolManager.New(_bePoisonedEffect, 2);

        _beLightingedEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/BeLightingedEffect");
        ObjectPoolManager.New(_beLightingedEffect, 2);

        _princessBeHitEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/BeAngerEffect");
        ObjectPoolManager.New(_princessBeHitEffect, 2);

        _starDropEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/StarDropEffect");
        ObjectPoolManager.New(_starDropEffect, 2);

        _resurrectionEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/ResurrectionEffect");
        ObjectPoolManager.New(_resurrectionEffect, 2);

        _angerMagicEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/AngerMagicEffect");
        ObjectPoolManager.New(_angerMagicEffect, 2);

        _poisonMagicEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/PoisonMagicEffect");
        ObjectPoolManager.New(_poisonMagicEffect, 2);

        _fireEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/FireEffect");
        ObjectPoolManager.New(_fireEffect, 2);

        _frozenEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/RoleFx/FrozenEffect");
        ObjectPoolManager.New(_frozenEffect, 2);

        // These three item effects come from the TileFx folder even though they sit with the role
        // effects, and they also get pools of two.
        _magicStick = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/GlowEffect");
        ObjectPoolManager.New(_magicStick, 2);

        _swappingItem = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/WaveEffect");
        ObjectPoolManager.New(_swappingItem, 2);

        _hammer = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/GatherEnergyEffect");
        ObjectPoolManager.New(_hammer, 2);

        _choseParticle = GameObjectUtil.LoadGameObject("Effect01/Prefab/TileFx/MarqueeEffect");
        ObjectPoolManager.New(_choseParticle, 2);

        // Star shine and flicker get three entries each, remind gets one.
        _starsShineEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/StarsShineEffect");
        ObjectPoolManager.New(_starsShineEffect, 3);

        _flickerEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/FlickerEffect");
        ObjectPoolManager.New(_flickerEffect, 3);

        _remindEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/RemindEffect");
        ObjectPoolManager.New(_remindEffect, 1);

        _leftBeamEffect = GameObjectUtil.LoadGameObject("Effect01/Prefab/UIFx/LeftBeamEffect");
        ObjectPoolManager.New(_leftBeamEffect, 18);
    }

    /// <summary>
    /// Drops every prefab reference and the camera, then the singleton itself. Callers that still
    /// hold this object see null fields, and GetInstance afterwards returns a new, uninitialised
    /// instance. The pools created in InitObjectPool are not touched here.
    /// </summary>
    public void Clear()
    {
        // The chained assignment sets all eleven fields to null in one statement.
        _flashEffect = _specialParticleH = _specialParticleV 
            = _specialParticleT = _specialParticleDoubleT = _horizontalEffect 
            = _verticalEffect = _specialFiveRotate = _specialFive2 =_explosionEffect 
            = _dispersedEffect = null;
        _crackIce = null;
        _cage = null;
        _disColorEffect = _warningEffect = _momentFlashEffect = null;
        _blueEdge = null;
        _YellowEdge = null;
        _quickSandInflux = null;
        _quickSandDis = null;
        _crackStone = null;
        _tileDestroy = null;
        _choseParticle = null;
        _camera = null;
        _flameMagicEffect = null;
        _frozenMagicEffect = null;
        _magicAttackEffect = null;
        _attackAdvancedEffect = null;
        _bePoisonedEffect = null;
        _beLightingedEffect = null;
        _princessBeHitEffect = null;
        _resurrectionEffect = null;
        _starDropEffect = null;
        _angerMagicEffect = null;
        _poisonMagicEffect = null;
        _fireEffect = null;
        _frozenEffect = null;
        _angerMagicEffect = null;
        _magicStick = null;
        _swappingItem = null;
        _hammer = null;
        _starsShineEffect = null;
        _flickerEffect = null;
        _remindEffect = null;
        _leftBeamEffect = null;

        // Clearing the static reference forces the next GetInstance call to build a fresh object.
        instance = null;
    }

    /// <summary>
    /// Returns the spawned object at pos with identity rotation and leaves parenting and depth to
    /// the caller, unlike the Play methods further down.
    /// </summary>
    public GameObject PlayDisColorEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_disColorEffect, pos, Quaternion.identity);

        return item;
    }

    /// <summary>
    /// Same pattern as PlayDisColorEffect: the caller receives the warning object and decides where
    /// it lives.
    /// </summary>
    public GameObject GetWarningEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_warningEffect, pos, Quaternion.identity);

        return item;
    }

    /// <summary>
    /// Blue and yellow edge effects are returned as-is; each pool has eight entries.
    /// </summary>
    public GameObject GetBlueEdgeEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_blueEdge, pos, Quaternion.identity);
        return item;
    }

    public GameObject GetYellowEdgeEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_YellowEdge, pos, Quaternion.identity);
        return item;
    }


    /// <summary>
    /// The only spawn method that checks its prefab first: Unity's implicit bool conversion is
    /// false for a null or destroyed object, so before InitObjectPool or after Clear it returns
    /// null without calling the pool.
    /// </summary>
    public GameObject ShowStarShineEffect(Vector3 pos)
    {
        if (_starsShineEffect)
        {
            GameObject item = ObjectPoolManager.SpawnLimited(_starsShineEffect, pos, Quaternion.identity);
            return item;
        }

        return null;
    }

    /// <summary>
    /// Returns the flicker object unparented; its pool has three entries.
    /// </summary>
    public GameObject ShowFlickerEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_flickerEffect, pos, Quaternion.identity);
        return item;
    }

    /// <summary>
    /// Returns a left beam object without reparenting.
    /// </summary>
    public GameObject GetLeftBeamEffect(Vector3 pos)
    {
        GameObject item = ObjectPoolManager.SpawnLimited(_leftBeamEffect, pos, Quaternion.identity);
        return item;
    }

    /// <summary>
    /// Returns the marquee prefab itself, not a spawned copy, so the caller is responsible for
    /// spawning it. The result is null until InitObjectPool runs.
    /// </summary>
    public Transform GetChoseEffectPrefab()
    {
        return _choseParticle == null ? null : _choseParticle;
    }

    /// <summary>
    /// Spawns the remind effect and parents it to _camera without returning it, so the caller
    /// cannot stop it directly.
    /// </summary>
    public void ShowRemindEffect(Vector3 pos)
    {
        GameObject remindEffect =
            ObjectPoolManager.SpawnLimited(_remindEffect, pos, Quaternion.identity);
        // Assigning Transform.parent keeps the object's world position, so the effect stays at pos
        // while becoming a child of _camera.
        remindEffect.transform.parent = _camera;
    }

    /// <summary>
    /// Spawns the gather-energy effect under _camera at pos, with no sound.
    /// </summary>
    public void Hammer(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_hammer, pos, Quaternion.identity);
        obj.transform.parent = _camera;
    }

    /// <summary>
    /// Spawns two wave effects, one at each position, then plays one swap sound. Its pool was
    /// created with two entries, the number this method uses per call.
    /// </summary>
    public void SwappingItem(Vector3 pos, Vector3 pos2)
    {
        GameObject obj1 = ObjectPoolManager.SpawnLimited(_swappingItem, pos, Quaternion.identity);
        obj1.transform.parent = _camera;

        GameObject obj2 = ObjectPoolManager.SpawnLimited(_swappingItem, pos2, Quaternion.identity);
        obj2.transform.parent = _camera;

        // The sound plays once per call, after both objects are placed.
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("ExchangeTile"));
    }

    /// <summary>
    /// Glow effect plus the gold-or-silver item sound.
    /// </summary>
    public void MagicStick(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_magicStick, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("GoldOrSilverItem"));
    }

    /// <summary>
    /// Each role effect below uses the same steps: spawn at pos, parent to _camera, then set a
    /// local rotation of -180 degrees about Y. The rotation is applied after parenting, so it is
    /// relative to _camera and not to the world.
    /// </summary>
    public void BePoisoned(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_bePoisonedEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PMagic1E"));

        obj.transform.parent = _camera;
        // Setting localEulerAngles replaces the identity rotation given at spawn time.
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// No sound is played for this one.
    /// </summary>
    public void BeLightingedEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_beLightingedEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Spawns the BeAngerEffect asset held in _princessBeHitEffect.
    /// </summary>
    public void PrincessBeHit(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_princessBeHitEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Shares the PMagic1E sound with BePoisoned.
    /// </summary>
    public void FlameMagic(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_flameMagicEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PMagic1E"));

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Uses PMagic2E, unlike FlameMagic.
    /// </summary>
    public void FrozenMagic(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_frozenMagicEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PMagic2E"));

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// The object is parented and rotated right away, but its sound is queued on
    /// ScheduledTaskManager after a 0.3 wait instead of playing with the spawn.
    /// </summary>
    public void MagicAttack(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_magicAttackEffect, pos, Quaternion.identity);
        // The delegate only plays a sound, so it does not touch obj even if the effect has already
        // been returned to its pool when it runs.
        ScheduledTaskManager.main.WaitFor(0.3f).Then(new ScheduledTaskManagerDelegate(delegate
        {
            SoundManager.PlaySFX(SoundManager.LoadFromGroup("PAttack1E"));
        }));
        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Attack sound PAttack2E plays immediately, in contrast to MagicAttack's delayed one.
    /// </summary>
    public void AttackAdvanced(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_attackAdvancedEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PAttack2E"));

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Plays the PrincessSpin sound along with the star drop.
    /// </summary>
    public void StarDrop(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_starDropEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PrincessSpin"));
        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Plays PrincessResurrection alongside the effect.
    /// </summary>
    public void Resurrection(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_resurrectionEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PrincessResurrection"));

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// The method name differs from the field name: it spawns _angerMagicEffect and plays WMagic1E.
    /// </summary>
    public void AngryMagic(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_angerMagicEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("WMagic1E"));

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// No sound; just the spawn, parenting and rotation.
    /// </summary>
    public void PoisonMagicEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_poisonMagicEffect, pos, Quaternion.identity);

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Fire and Frozen play no sound and use the same facing as the other role effects.
    /// </summary>
    public void Fire(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_fireEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    public void Frozen(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_frozenEffect, pos, Quaternion.identity);

        obj.transform.parent = _camera;
        obj.transform.localEulerAngles = new Vector3(0, -180, 0);
    }

    /// <summary>
    /// Obstacle removal effects: spawn, parent to _camera, then play a matching kill sound. Unlike
    /// the Play methods below, they keep the z value from pos.
    /// </summary>
    public void Cage(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_cage, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("KillCage"));
    }

    /// <summary>
    /// Ice burst with the KillIce sound.
    /// </summary>
    public void CrackIce(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_crackIce, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("KillIce"));
    }

    /// <summary>
    /// Rock break with the KillStone sound.
    /// </summary>
    public void CrackStone(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_crackStone, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("KillStone"));
    }

    /// <summary>
    /// Uses the silt-disappear prefab; PlayQuickSand, further down, uses the influx prefab.
    /// </summary>
    public void QuickSand(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_quickSandDis, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        SoundManager.PlaySFX(SoundManager.LoadFromGroup("KillQuickSand"));
    }

    /// <summary>
    /// Every Play method from here on uses this sequence: spawn at pos, parent to _camera, then
    /// overwrite the local z with 4.
    /// </summary>
    public void PlayMomentFlashEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_momentFlashEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        // After parenting, localPosition is pos expressed in _camera space. Only z is replaced, so
        // x and y stay where pos put them; for example, a local (1.5, -2, 9) becomes (1.5, -2, 4).
        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Plays the spread-of-sand sound and places the influx effect at local depth 4.
    /// </summary>
    public void PlayQuickSand(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_quickSandInflux, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("TheSpreadOfSand"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Plays the MatchNormal sound and places the crush effect at depth 4; this pool has ten
    /// entries.
    /// </summary>
    public void PlayTileDestroy(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_tileDestroy, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchNormal"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// The horizontal and vertical beams share the SpecialHV sound.
    /// </summary>
    public void PlaySpecialParticleH(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_specialParticleH, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    public void PlaySpecialParticleV(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_specialParticleV, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));
        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Plays two sounds at once: SpecialHV and PAttack1E.
    /// </summary>
    public void PlaySpecialT(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_specialParticleT, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PAttack1E"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Same sounds as PlaySpecialT, but uses the large whirlpool, whose pool has only one entry.
    /// </summary>
    public void PlaySpecialDoubleT(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_specialParticleDoubleT, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("SpecialHV"));
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("PAttack1E"));
        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Horizontal and vertical three-effects play no sound and only get the depth adjustment.
    /// </summary>
    public void PlayHorizontalEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_horizontalEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    public void PlayVerticalEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_verticalEffect, pos, Quaternion.identity);
        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }


    /// <summary>
    /// Plays TimebombExplosion; the pool has one entry.
    /// </summary>
    public void PlayExplosionEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_explosionEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("TimebombExplosion"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Plays TimebombDispersed with a ten-entry pool.
    /// </summary>
    public void PlayDispersedEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_dispersedEffect, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("TimebombDispersed"));

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }


    /// <summary>
    /// Flash without a sound, placed at depth 4.
    /// </summary>
    public void PlayFlashEffect(Vector3 pos)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_flashEffect, pos, Quaternion.identity);

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Spawns the five-match rotation effect and sets its particle lifetime from _attackCount
    /// before placing it at depth 4.
    /// </summary>
    public void PlayFiveRotate(Vector3 pos, int _attackCount)
    {
        GameObject obj = ObjectPoolManager.SpawnLimited(_specialFiveRotate, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("FiveAndNormalMatch"));

        // The lifetime is 0.2 per attack, with 0.5 subtracted when there are more than six
        // attacks. For example, 5 gives 1.0, 6 gives 1.2 and 7 gives 1.4 - 0.5 = 0.9, so the value
        // drops when the count goes past six. A count of 0 gives 0.
        float time = _attackCount * 0.2f;
        if (_attackCount > 6)
        {
            time -= 0.5f;
        }
        // GetComponentInChildren also searches obj itself first. The following GetComponent
        // returns the same component, so p is the first ParticleSystem found.
        ParticleSystem p = obj.GetComponentInChildren<ParticleSystem>().GetComponent<ParticleSystem>();
        // startLifetime applies to particles emitted after this line, and the change stays on the
        // pooled object when it is reused.
        p.startLifetime = time;

        obj.transform.parent = _camera;

        pos = obj.transform.localPosition;
        pos.z = 4;
        obj.transform.localPosition = pos;
    }

    /// <summary>
    /// Spawns one lightning beam at pos, plays the MatchFive sound, sets its local depth to 4, and
    /// then tweens it toward pos2.
    /// </summary>
    public void PlayFive2(Vector3 pos, Vector3 pos2)
    {
        GameObject objStart = ObjectPoolManager.SpawnLimited(_specialFive2, pos, Quaternion.identity);
        SoundManager.PlaySFX(SoundManager.LoadFromGroup("MatchFive"));

        objStart.transform.parent = _camera;

        // pos is reused to hold the beam's local position, so the pos argument is no longer
        // available after this point.
        pos = objStart.transform.localPosition;
        pos.z = 4;
        objStart.transform.localPosition = pos;

        // LeanTween.move with a Vector3 moves the object's world position to pos2 over 0.13
        // seconds, so by the end the beam sits at pos2's own z rather than local depth 4.
        LeanTween.move(objStart, pos2, 0.13f).setEase(LeanTweenType.notUsed);
    }
}
