/*
 * Plays a requested skill type from a list set in the inspector.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkillManager : MonoBehaviour {
	
	[SerializeField]
	private List<SkillBase> skillList = new List<SkillBase>();
	
	public void PlaySkill(SkillType skillType, SkillData skillData){
		foreach( SkillBase skill in skillList ){
			if( skill.SkillType == skillType )
			{
				skill.Play(skillData);
				// Only the first matching entry plays. Later duplicates are never reached, and an
				// unmatched type does nothing.
				break;
			}
		}
	}
}
