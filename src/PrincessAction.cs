/*
 * Wraps an Animator with hashes of the princess's animation states and two ways to start each one.
 * The constructor hashes every full state path under Base Layer once, so later calls pass ints
 * instead of hashing strings. Each Play variant jumps to its state on layer 0 from the start of
 * the clip. Each CrossFade variant blends into it over a normalized duration of 0.14. Every method
 * returns with no effect when the animator is null.
 */
using UnityEngine;
using System.Xml.Serialization;

public class PrincessAction
{
    /// <summary>
    /// Given once in the constructor and never replaced; if it is null, every call below becomes a
    /// no-op.
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// Full-path hashes, such as Base Layer.Attack1, that must match state names in the animator
    /// controller. PrincessBeHitBehavior compares hit1Hash and hit2Hash with the animator's current
    /// state hash.
    /// </summary>
    public int _idleHash;
    public int attack1Hash;
    public int attack2Hash;
    public int magic1Hash;
    public int magic2Hash;
    public int hit1Hash;
    public int hit2Hash;
    public int perfHash;
    public int boredHash;
    public int touchedHash;
    public int surpriseHash;
    public int victoryHash;
    public int loseHash;

    /// <summary>
    /// Front-facing variants. Only idle, perf, touched, victory and lose have named methods; the
    /// surprise and bored front hashes are played through Play(hash) or CrossFade(hash).
    /// </summary>
    public int idleFrontHash;

    public int perfFrontHash;
    public int touchedFrontHash;
    public int surpriseFrontHash;
    public int boredFrontHash;
    public int victoryFrontHash;
    public int loseFrontHash;
    
    public PrincessAction(Animator animator)
    {
        _animator = animator;
        
        // StringToHash returns a number for any string, so a misspelt state name is not caught
        // here.
        _idleHash = Animator.StringToHash("Base Layer.Idle");
        attack1Hash = Animator.StringToHash("Base Layer.Attack1");
        attack2Hash = Animator.StringToHash("Base Layer.Attack2");
        magic1Hash = Animator.StringToHash("Base Layer.Magic1");
        magic2Hash = Animator.StringToHash("Base Layer.Magic2");
        hit1Hash = Animator.StringToHash("Base Layer.Hit1");
        hit2Hash = Animator.StringToHash("Base Layer.Hit2");
        perfHash = Animator.StringToHash("Base Layer.Perf");
        boredHash = Animator.StringToHash("Base Layer.Bored");
        touchedHash = Animator.StringToHash("Base Layer.Touched");
        surpriseHash = Animator.StringToHash("Base Layer.Surprise");
        loseHash = Animator.StringToHash("Base Layer.Lose");
        victoryHash = Animator.StringToHash("Base Layer.Victory");
        
        
        idleFrontHash = Animator.StringToHash("Base Layer.Idle_Front");
        perfFrontHash = Animator.StringToHash("Base Layer.Perf_Front");
        boredFrontHash = Animator.StringToHash("Base Layer.Bored_Front");
        touchedFrontHash = Animator.StringToHash("Base Layer.Touched_Front");
        surpriseFrontHash = Animator.StringToHash("Base Layer.Surprise_Front");
        victoryFrontHash = Animator.StringToHash("Base Layer.Victory_Front");
        loseFrontHash = Animator.StringToHash("Base Layer.Lose_Front");
    }
    
    /// <summary>
    /// Read-only view of _idleHash; the other hashes are plain public fields that callers can
    /// overwrite.
    /// </summary>
    public int idleHash 
    {
        get
        {
            return _idleHash;
        }
    }

    /// <summary>
    /// Generic entry for any hash, used by PrincessBeHitBehavior when the hit clip is already
    /// current. Layer 0 with normalized time 0 restarts the clip from its first frame.
    /// </summary>
    public void Play(int hash)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(hash, 0, 0.0f);
    }
    
    /// <summary>
    /// Blends from whatever layer 0 is playing into the given state over a normalized 0.14, giving
    /// a softer start than Play.
    /// </summary>
    public void CrossFade(int hash)
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(hash, 0.14f, 0);
    }

    /// <summary>
    /// The named methods below repeat Play or CrossFade with a fixed hash: the plain form restarts
    /// the clip, and the CrossFade form blends into it.
    /// </summary>
    public void IdleFront()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(idleFrontHash, 0, 0.0f);
    }
    
    public void IdleFrontCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(idleFrontHash, 0.14f, 0);
    }

    public void PerfFront()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(perfFrontHash, 0, 0.0f);
    }
    
    public void PerfFrontCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(perfFrontHash, 0.14f, 0);
    }

    public void LoseFront()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(loseFrontHash, 0, 0.0f);
    }
    
    public void LoseFrontCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(loseFrontHash, 0.14f, 0);
    }

    public void TouchedFront()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(touchedFrontHash, 0, 0.0f);
    }
    
    public void TouchedFrontCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(touchedFrontHash, 0.14f, 0);
    }

    public void VictoryFront()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(victoryFrontHash, 0, 0.0f);
    }
    
    public void VictoryFrontCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(victoryFrontHash, 0.14f, 0);
    }
    
    /// <summary>
    /// Reads the idleHash property, which returns _idleHash.
    /// </summary>
    public void Idle()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(idleHash, 0, 0.0f);
    }
    
    public void IdleCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(idleHash, 0.14f, 0);
    }
    
    public void Attack1()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(attack1Hash, 0, 0.0f);
    }
    
    public void Attack1CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(attack1Hash, 0.14f, 0);
    }
    
    public void Attack2()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(attack2Hash, 0, 0.0f);
    }
    
    public void Attack2CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(attack2Hash, 0.14f, 0);
    }
    
    /// <summary>
    /// Magic and hit states have no front-facing variant in this class.
    /// </summary>
    public void Magic1()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(magic1Hash, 0, 0.0f);
    }
    
    public void Magic1CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(magic1Hash, 0.14f, 0);
    }
    
    public void Magic2()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(magic2Hash, 0, 0.0f);
    }
    
    public void Magic2CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(magic2Hash, 0.14f, 0);
    }
    
    public void Hit1()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(hit1Hash, 0, 0.0f);
    }
    
    public void Hit1CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(hit1Hash, 0.14f, 0);
    }
    
    public void Hit2()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(hit2Hash, 0, 0.0f);
    }
    
    public void Hit2CrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(hit2Hash, 0.14f, 0);
    }

    public void Perf()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(perfHash, 0, 0.0f);
    }
    
    public void PerfCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(perfHash, 0.14f, 0);
    }
    
    public void Touched()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(touchedHash, 0, 0.0f);
    }
    
    public void TouchedCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(touchedHash, 0.14f, 0);
    }
    
    public void Lose()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(loseHash, 0, 0.0f);
    }
    
    public void LoseCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(loseHash, 0.14f, 0);
    }
    
    /// <summary>
    /// Plays the back-facing victory state; VictoryFront covers the front-facing one.
    /// </summary>
    public void Victory()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.Play(victoryHash, 0, 0.0f);
    }
    
    public void VictoryCrossFade()
    {
        if (_animator == null)
        {
            return;
        }
        _animator.CrossFade(victoryHash, 0.14f, 0);
    }
}
