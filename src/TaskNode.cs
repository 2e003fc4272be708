/*
 * Forms a condition tree whose Update reports whether a condition holds for a TaskData snapshot.
 * Leaves compare TaskData fields with targets set in their constructors, and composites combine
 * their children's results. GameTask keeps one root for acceptance and one for completion.
 */
using UnityEngine;
using System.Collections.Generic;


public abstract class TaskNode {
	public TaskNode() {
    }
	
	// return if the condition of this node has been satisfied
	public virtual bool Update(TaskData data) {
		return true;
	}
}


public abstract class TaskNodeComposite : TaskNode {
	protected List<TaskNode> children;
	
	public TaskNodeComposite() {
		children = new List<TaskNode>();
	}
	
	public void AddChild(TaskNode node) {
		children.Add(node);
	}
	
	/// return if the condition of this node has been satisfied
	public override bool Update(TaskData data) {
		return true;
	}
}


public class TaskNodeLeaf : TaskNode {
	public TaskNodeLeaf() {
    }
	
	public override bool Update(TaskData data) {
		return true;
	}
}


public class TaskNodeAnd : TaskNodeComposite {
	public TaskNodeAnd() {
	}
	
	/// <summary>
	/// The &amp;&amp; short-circuits, so after the first false child the remaining children are not
	/// updated. A node with no children returns true.
	/// </summary>
	public override bool Update (TaskData data) {
		bool result = true;
		
		foreach (var c in children) {
			result = result && c.Update(data);
		}
		
		return result;
	}
}


public class TaskNodeOr : TaskNodeComposite {
	public TaskNodeOr() {
	}

	/// <summary>
	/// Stops at the first true child. A node with no children returns false.
	/// </summary>
	public override bool Update (TaskData data) {
		foreach (var c in children) {
			if (c.Update(data)) {
				return true;
			}
		}
		
		return false;
	}
}


public class ScoreAtLevel : TaskNodeLeaf {
	private int level;
	private int score;
	
	public ScoreAtLevel(int lvl, int sc) {
		level = lvl;
		score = sc;
	}
	
	public override bool Update(TaskData data) {
        int currScore = 0;
		
		return currScore >= score;
	}
}


public class StarsMoreThan : TaskNodeLeaf {
	private int targetStars;
	
	public StarsMoreThan(int tarStars) {
		targetStars = tarStars;
	}
	
	public override bool Update(TaskData data) {
		// The comparison is inclusive: a target of 3 with 3 current stars returns true.
		return data.currentStars >= targetStars;
	}
}


public class ReachLevel : TaskNodeLeaf {
	private int targetLevel;
	
	public ReachLevel(int tarLevel) {
		targetLevel = tarLevel;
	}
	
	public override bool Update(TaskData data) {
		// Inclusive comparison: reaching exactly the target level satisfies the node.
		return data.currentLevel >= targetLevel;
	}
}


public class FinishCertainTask : TaskNodeLeaf {
	private int taskToFinish;
	
	public FinishCertainTask(int taskId) {
		taskToFinish = taskId;
	}
	
	public override bool Update(TaskData data) {
		return true;
	}
}
