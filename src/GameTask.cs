/*
 * Holds a task built from config data: its id, name, description, rewards and two condition trees.
 * One tree decides whether the task may be accepted, and the other decides whether it is complete.
 * Subclasses call base Init and then build both trees from TaskConfigData fields. A null tree
 * counts as satisfied. Both checks walk their tree with the same TaskData snapshot.
 */
using UnityEngine;

public abstract class GameTask {
    protected int id;
    protected TaskType type;
    protected string name;
    protected string description;
	protected TaskNode acceptConditionRoot;
	protected TaskNode taskContentRoot;
    protected TaskReward reward;

    public int ID {
        get {
            return id;
        }
    }

    public string Name {
        get {
            return name;
        }
    }

    public string Description {
        get {
            return description;
        }
    }

    public TaskReward Reward {
        get {
            return reward;
        }
    }

    public GameTask() {
		acceptConditionRoot = null;
		taskContentRoot = null;
        reward = new TaskReward();
    }

    // Virtual Init Function
    public virtual void Init(TaskConfigData data) {
        id = data.id;
        type = data.type;
        name = data.name;
        description = data.description;
		// Each listed reward id is added with count 1, so repeated ids accumulate: rewards [3, 3,
		// 5] gives {3: 2, 5: 1}. The rewards list must be non-null.
		for (int i = 0; i < data.rewards.Count; ++i) {
			reward.AddReward(data.rewards[i], 1);
		}
    }

    public bool Acceptable(TaskData data) {
		// With no accept tree, the task can be accepted at once.
		if (acceptConditionRoot == null) {
			return true;
		}
 
		return acceptConditionRoot.Update(data);
    }

    public bool Update(TaskData data) {
		if (taskContentRoot == null) {
			return true;
		}
		
		return taskContentRoot.Update(data);
    }
}


public class TaskScoreAtLevel : GameTask {
	public TaskScoreAtLevel() {
	}
	
	public override void Init(TaskConfigData data) {
		base.Init(data);
		
		// Accepting needs both the prerequisite task and the accept level. Completing needs both
		// the target level and the score at a certain level.
		TaskNodeAnd accept = new TaskNodeAnd();
		FinishCertainTask precondition = new FinishCertainTask(data.preTask);
		ReachLevel acceptLevel = new ReachLevel(data.acceptLevel);
		accept.AddChild(precondition);
		accept.AddChild(acceptLevel);
		acceptConditionRoot = accept;
		
		TaskNodeAnd content = new TaskNodeAnd();
		ReachLevel targetLevel = new ReachLevel(data.targetLevelToReach);
		ScoreAtLevel score = new ScoreAtLevel(data.certainLevel, data.scoreAtCertainLevel);
		content.AddChild(targetLevel);
		content.AddChild(score);
		taskContentRoot = content;
	}
}


public class TaskArchiveStars : GameTask {
	public TaskArchiveStars() {
	}
	
	public override void Init(TaskConfigData data) {
		base.Init(data);
		// The only accept condition is the prerequisite task. The task completes when currentStars
		// is at least starsToArchive.
		FinishCertainTask precondition = new FinishCertainTask(data.preTask);
		acceptConditionRoot = precondition;
		
		StarsMoreThan star = new StarsMoreThan(data.starsToArchive);
		taskContentRoot = star;
	}
}
