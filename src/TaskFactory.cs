/*
 * Builds GameTask instances from configs keyed by task id. The constructor creates the dictionary
 * and then calls LoadTaskConfigData to fill it. GenerateTask chooses the subclass from the config
 * type and initialises it with that config.
 */
using UnityEngine;
using System.Collections.Generic;


public class TaskFactory {
    private Dictionary<int, TaskConfigData> taskConfigs;
	
	public TaskFactory() {
        taskConfigs = new Dictionary<int, TaskConfigData>();
		LoadTaskConfigData();
	}

    /// <summary>
    /// Generates the task.
    /// </summary>
    /// <returns>The task.</returns>
    /// <param name="taskId">Task identifier.</param>
    public GameTask GenerateTask(int taskId) {
   		// An unknown id returns null. A known id whose type has no case in the switch also returns
   		// null, and Init is never called for it.
   		if (taskConfigs.ContainsKey(taskId)) {
            TaskConfigData data = taskConfigs[taskId];
			GameTask task = null;
            switch (data.type) {
            case TaskType.ScoreAtLevel:
                task = new TaskScoreAtLevel();
                break;
            case TaskType.ArchiveStars:
                task = new TaskArchiveStars();
                break;
            default:
                break;
            }
            
			if (task != null) {
				task.Init(data);
			}
			
			return task;
        }
		
		return null;
    }

	private void LoadTaskConfigData() {
    }
}
