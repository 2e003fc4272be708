/*
 * Argument for SkillBase.Play, carrying a skill-end callback field.
 */
using UnityEngine;

public class SkillData {
	public SkillBase.SkillHandler skillEndEvent;
	public SkillData() {
	}
}
