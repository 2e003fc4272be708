using System;
using UnityEngine;

/// <summary>
/// Wraps one EnergySpace and ticks its countdown roughly once a second from Update.
/// </summary>
public class EnergySystem {

    /// <summary>
    /// Set by CountDownEnergy; while true, EnergySpace keeps the saved start time instead of
    /// restarting it on spending.
    /// </summary>
    public bool inCountingDownEnergy = false;

    private float deltaTime = 0.0f;

    private int countTime = 0;

    private EnergySpace _energySpace;


    public EnergySystem() {
        _energySpace = new EnergySpace();
    }

    public void DeserializeEnergy() {
        _energySpace.Deserialize();
    }

    /// <summary>
    /// Adds the energy.
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddEnergy(int count = 1)
    {
        _energySpace.AddEnergy(count);
    }
    /// <summary>
    /// Removes the energy.
    /// </summary>
    /// <param name="count">Count.</param>
    public void RemoveEnergy(int count = 1)
    {
        _energySpace.RemoveEnergy(count);
    }
    /// <summary>
    /// Gets the count of the current energy.
    /// </summary>
    /// <returns>The current energy count.</returns>
    public int GetCurrentEnergyCount()
    {
        return _energySpace.GetCurrentEnergyCount();
    }
    /// <summary>
    /// Gets the current size of the energy.
    /// </summary>
    /// <returns>The current energy size.</returns>
    public int GetCurrentEnergySize()
    {
        return _energySpace.GetCurrentEnergySize();
    }
    /// <summary>
    /// Determines whether this instance is energy space full..
    /// </summary>
    /// <returns><c>true</c> if this instance is energy space full; otherwise, <c>false</c>.</returns>
    public bool IsEnergySpaceFull()
    {
        return _energySpace.IsEnergySpaceFull();
    }
    /// <summary>
    /// Gets the the resume time.
    /// </summary>
    /// <returns>The the resume time.</returns>
    public int GetTheResumeTime()
    {
        return _energySpace.GetTheResumeTime();
    }
    /// <summary>
    /// Adds the size of the energy space.
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddEnergySpaceSize(int count = 1)
    {
        _energySpace.AddEnergySpaceSize(count);
    }
    /// <summary>
    /// Sets the last time.
    /// </summary>
    /// <param name="time">Time.</param>
    public void SetLastTime(int time)
    {
        _energySpace.SetLastTime(time);
    }
    //init New Energy
    public void InitNewEnergy()
    {
        _energySpace.InitNewEnergy();
    }
    /// <summary>
    /// call this method before you use AddEnergy()
    /// and after every scene initialized (call this after addEnergy)
    /// </summary>
    public void CountDownEnergy() { //timer
        if (!IsEnergySpaceFull())
        {
            // The interval start is reloaded from the save file, so the value saved just before
            // this call is what the countdown uses.
            SetLastTime(EasySaveManager.LoadInt(ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "LastTime"));
            inCountingDownEnergy = true;

        }else{
            inCountingDownEnergy = false;

            // Clearing the accumulators keeps the next countdown from ticking a partial second
            // early.
            ResetCountDown();
        }
    }
    /// <summary>
    /// Update this instance.
    /// </summary>
    public void Update()
    {
        if (!IsEnergySpaceFull() && inCountingDownEnergy) {
            deltaTime += Time.deltaTime;

            // Time.deltaTime is summed and the check runs only when the whole-second value
            // changes, so countdown work happens once per second, not every frame.
            int currentTime = (int)Math.Truncate(deltaTime);

            if (countTime != currentTime)
            {
                countTime = currentTime;

                // Wall-clock timestamps decide refills; the accumulated deltaTime only paces the
                // checks.
                CountDownToAddEnergy();
            }
        }
    }
    /// <summary>
    /// Counts down to add energy.
    /// </summary>
    private void CountDownToAddEnergy()
    {
        _energySpace.CountDownToAddEnergy();
    }
    public void ResetCountDown()
    {
        deltaTime = 0.0f;
        countTime = 0;
    }
}
