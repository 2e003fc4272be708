/*
 * Keeps potential and running tasks and rechecks them every two seconds. Each check refreshes the
 * TaskData snapshot, moves acceptable potential tasks into the running list, and then evaluates
 * every running task against the same snapshot.
 */
using UnityEngine;
using System.Collections.Generic;


public class TaskData {
    public int currentLevel;
    public int currentStars;

    public TaskData() {

    }
}


public class TaskSystem {
    private List<GameTask> potentialTasks;
    private List<GameTask> runningTasks;
    private TaskData taskData;

    private float timeToUpdateTask = 2f;
    private float accTimeToUpdateTask;
    private Dictionary<int, int> finishedTasks;

    private TaskFactory taskFactory;

    public TaskSystem() {
        taskFactory = new TaskFactory();
        potentialTasks = new List<GameTask>();
        runningTasks = new List<GameTask>();
        finishedTasks = new Dictionary<int, int>();
        taskData = new TaskData();

        // Starts at -2 so the first check happens after two seconds.
        accTimeToUpdateTask = -timeToUpdateTask;
    }

    public void Update(float dt) {
        if (accTimeToUpdateTask < 0f) {
            // Advances by Time.deltaTime. When the total reaches 0 it is pulled back by 2, so
            // overshoot carries over. For example, reaching 0.1 sets it to -1.9, and the next
            // check comes 1.9 seconds later.
            accTimeToUpdateTask += Time.deltaTime;
            if (accTimeToUpdateTask >= 0f) {
                accTimeToUpdateTask -= timeToUpdateTask;

                FillTaskData();
                UpdateTasks();
            }
        }
    }

    // validate task
    private void UpdateTasks() {
        for (int i = 0; i < potentialTasks.Count; ++i) {
            GameTask task = potentialTasks[i];

            if (task.Acceptable(taskData)) {
                // New Task
                potentialTasks.RemoveAt(i);
                runningTasks.Add(task);
                --i;
            }
        }

        for (int i = 0; i < runningTasks.Count; ++i) {
            GameTask task = runningTasks[i];

            if (task.Update(taskData)) {
                // Task done
            }
        }
    }

    private void FillTaskData() {
    }

    private void Serialize() {
    }
}
