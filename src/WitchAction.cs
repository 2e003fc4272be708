/*
 * Wraps the witch's Animator with one precomputed state hash per animation. Each animation gets a
 * pair of methods: one restarts the state on layer 0 from its beginning, the other blends into it.
 * The behaviors compare these hashes with the animator's current layer-0 state to choose between
 * restarting and cross-fading. Every method returns without effect when the animator given to the
 * constructor is null.
 */
using UnityEngine;

public class WitchAction
{

    /// <summary>
    /// Kept as given. Each method checks it for null, so a missing Animator turns animation off
    /// without raising errors.
    /// </summary>
    Animator _animator;

    public int idleHash;
    public int perfHash;
    public int magic1Hash;
    public int magic2Hash;
    public int hitByAttack1Hash;
    public int hitByAttack2Hash;
    public int hitByMagic1Hash;
    public int hitByMagic2Hash;
    public int loseHash;
    public int noWayHash;
    public int victoryHash;
    public int annoyedHash;

    public WitchAction(Animator animator)
    {
        _animator = animator;

        // The hashes are of state names prefixed with Base Layer. The strings must match the
        // controller's state names exactly; note the NoWay state is looked up as Noway.
        // annoyedHash has no named method and is used through Play or CrossFade.
        idleHash = Animator.StringToHash("Base Layer.Idle");
        perfHash = Animator.StringToHash("Base Layer.Perf");
        magic1Hash = Animator.StringToHash("Base Layer.Magic1");
        magic2Hash = Animator.StringToHash("Base Layer.Magic2");
        hitByAttack1Hash = Animator.StringToHash("Base Layer.HitByAttack1");
        hitByAttack2Hash = Animator.StringToHash("Base Layer.HitByAttack2");
        hitByMagic1Hash = Animator.StringToHash("Base Layer.HitByMagic1");
        hitByMagic2Hash = Animator.StringToHash("Base Layer.HitByMagic2");
        noWayHash = Animator.StringToHash("Base Layer.Noway");
        loseHash = Animator.StringToHash("Base Layer.Lose");
        victoryHash = Animator.StringToHash("Base Layer.Victory");
        annoyedHash = Animator.StringToHash("Base Layer.Annoyed");

    }

    /// <summary>
    /// Restarts the state on layer 0 at normalized time 0, even if it is already playing. Behaviors
    /// use this when the target animation is already current, so a repeated action is visible.
    /// </summary>
    public void Play(int hash)
    {
        if (_animator == null)
            return;
        _animator.Play(hash, 0, 0);
    }

    /// <summary>
    /// Blends into the state on layer 0 over a duration of 0.14 of the current state's length.
    /// Behaviors use this when a different animation is playing.
    /// </summary>
    public void CrossFade(int hash)
    {
        if (_animator == null)
            return;
        _animator.CrossFade(hash, 0.14f, 0);
    }

    /// <summary>
    /// The named methods below are fixed-hash shortcuts, each pairing Play with its CrossFade
    /// counterpart.
    /// </summary>
    public void Victory()
    {
        if (_animator == null)
            return;
        _animator.Play(victoryHash, 0, 0);
    }
    public void VictoryCrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(victoryHash, 0.14f, 0);
    }

    public void Idle()
    {
        if (_animator == null)
            return;
        _animator.Play(idleHash, 0, 0);
    }
    public void IdleCrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(idleHash, 0.14f, 0);
    }

    public void Perf()
    {
        if (_animator == null)
            return;
        _animator.Play(perfHash, 0, 0);
    }
    public void PerfCrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(perfHash, 0.14f, 0);
    }

    public void Magic1()
    {
        if (_animator == null)
            return;
        _animator.Play(magic1Hash, 0, 0);
    }
    public void Magic1CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(magic1Hash, 0.14f, 0);
    }

    public void Magic2()
    {
        if (_animator == null)
            return;
        _animator.Play(magic2Hash, 0, 0);
    }
    public void Magic2CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(magic2Hash, 0.14f, 0);
    }

    public void HitByAttack1()
    {
        if (_animator == null)
            return;
        _animator.Play(hitByAttack1Hash, 0, 0);
    }
    public void HitByAttack1CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(hitByAttack1Hash, 0.14f, 0);
    }

    public void HitByAttack2()
    {
        if (_animator == null)
            return;
        _animator.Play(hitByAttack2Hash, 0, 0);
    }
    public void HitByAttack2CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(hitByAttack2Hash, 0.14f, 0);
    }

    public void HitByMagic1()
    {
        if (_animator == null)
            return;
        _animator.Play(hitByMagic1Hash, 0, 0);
    }
    public void HitByMagic1CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(hitByMagic1Hash, 0.14f, 0);
    }

    public void HitByMagic2()
    {
        if (_animator == null)
            return;
        _animator.Play(hitByMagic2Hash, 0, 0);
    }
    public void HitByMagic2CrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(hitByMagic2Hash, 0.14f, 0);
    }

    public void NoWay()
    {
        if (_animator == null)
            return;
        _animator.Play(noWayHash, 0, 0);
    }
    public void NoWayCrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(noWayHash, 0.14f, 0);
    }

    public void Lose()
    {
        if (_animator == null)
            return;
        _animator.Play(loseHash, 0, 0);
    }
    public void LoseCrossFade()
    {
        if (_animator == null)
            return;
        _animator.CrossFade(loseHash, 0.14f, 0);
    }
}
