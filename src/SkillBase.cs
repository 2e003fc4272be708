/*
 * Base component for skills, with a type and particle effect set in the inspector. Subclasses
 * implement Play and call SkillEnd to notify onSkillEnd subscribers.
 */
using UnityEngine;

public abstract class SkillBase : MonoBehaviour {
	[SerializeField]
	private SkillType type;
	[SerializeField]
	private ParticleSystem effect;
	
	public delegate void SkillHandler();
	public event SkillHandler onSkillEnd;
	
	/// <summary>
	///  技能类型
	/// </summary>
	/// <value>The type of the skill.</value>
	public SkillType SkillType
	{
		get
		{
			return type;
		}
	}
	
	public abstract void Play(SkillData data);
	protected void SkillEnd(){
		// With no subscribers, nothing is raised.
		if( onSkillEnd != null )
		{
			onSkillEnd();
		}
	}
}
