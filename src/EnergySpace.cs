/*
 * Tracks an energy count capped at a size, regenerating one point per `second` timestamp units.
 * The count, the cap and the last regeneration time are saved per account through EasySaveManager
 * and sent to the server through ConnectionManager. Deserialize loads or seeds the three values,
 * and InitNewEnergy then credits the points accrued while away. EnergySystem.Update calls
 * CountDownToAddEnergy once per whole second of accumulated frame time. The timer flag lives in
 * EnergySystem, and its CountDownEnergy reloads the saved LastTime into _lastTime, so LastTime is
 * saved before CountDownEnergy is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EnergySpace {
    /// <summary>
    /// Capacity; IsEnergySpaceFull compares the count against it, and AddEnergy and InitEnergySpace
    /// clamp the count down to it.
    /// </summary>
    private int _size;
    private int _currentEnergy;

    /// <summary>
    /// Timestamp from which the next regenerated point is measured; it is saved as LastTime and
    /// refreshed from the save by EnergySystem.CountDownEnergy through SetLastTime.
    /// </summary>
    private int _lastTime;
	/// <summary>
	/// Timestamp units needed for one regenerated point; every interval and remaining-time figure
	/// below is built from it.
	/// </summary>
	private int second=1500;

    public EnergySpace(){
    }
    /// <summary>
    /// Inits the energy space.
    /// </summary>
    /// <param name="count">Count.</param>
    private void InitEnergySpace(int count){
		// Counts of zero or less leave _currentEnergy as it was.
		if (count <= 0) {
			return;
		}

		_currentEnergy = count;
		// A loaded count above the cap is cut back to _size, so 7 with size 5 loads as 5; _size
		// must be loaded first, which CheckEnerySpace does.
		if (IsEnergySpaceFull ()) {

			_currentEnergy = _size;
		}
    }
    /// <summary>
    /// Adds the energy.
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddEnergy(int count=1){
		if (count <= 0) {
			return;
		}
		_currentEnergy += count;
		// Reaching or passing the cap clamps to _size, and CountDownEnergy then finds the space
		// full, clears inCountingDownEnergy and resets its frame timer.
		if (IsEnergySpaceFull ()) {
			_currentEnergy = _size;
            GameManager.Instance().EnergySystem.CountDownEnergy();
		}

        // Saving and server sync happen only when an account is set; without one the change stays
        // in memory.
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveInt(_currentEnergy, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Energy");
            Dictionary<string, string> e_dic = new Dictionary<string, string>();
            e_dic.Add("energy", _currentEnergy.ToString());
            ConnectionManager.Instance.SentEnergyRequest(e_dic);

        }
    }
    /// <summary>
    /// Removes the energy.
    /// </summary>
    /// <param name="count">Count.</param>
    public void RemoveEnergy(int count=1){
		if (count <= 0) {
			return;
		}
		_currentEnergy -= count;
		// Removal floors at zero, so removing 3 from 2 leaves 0.
		if (_currentEnergy < 0) {
			_currentEnergy = 0;
		}
        if (ConnectionManager.Instance.Account != string.Empty)
        {
            EasySaveManager.SaveInt(_currentEnergy, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Energy");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("energy", _currentEnergy.ToString());
            ConnectionManager.Instance.SentEnergyRequest(dic);
            // Only when no countdown is running does now become the new LastTime; it is saved
            // before CountDownEnergy because that call reads LastTime back from the save into
            // _lastTime.
            if (!GameManager.Instance().EnergySystem.inCountingDownEnergy)
            {
                int time = (int)Math.Truncate(DateUtil.GetTimeStamp());
                EasySaveManager.SaveInt(time, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "LastTime");
                GameManager.Instance().EnergySystem.CountDownEnergy();
                Dictionary<string, string> etime = new Dictionary<string, string>();
                etime.Add("energy_time", time.ToString());
                ConnectionManager.Instance.SentEnergyTimeRequest(etime);
            }
        }
    }
    /// <summary>
    /// Adds the size of the energy space.
    /// </summary>
    /// <param name="count">Count.</param>
    public void AddEnergySpaceSize(int count=1){
		// Raising the cap can turn a full space into a non-full one, so the countdown starts the
		// same way as in RemoveEnergy; the count itself stays the same.
		_size += count;
		EasySaveManager.SaveInt(_size,ConnectionManager.Instance.Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
        Dictionary<string, string> s_dic = new Dictionary<string, string>();
        s_dic.Add("energysize", _size.ToString());
        ConnectionManager.Instance.SentEnergySizeRequest(s_dic);
        if (!GameManager.Instance().EnergySystem.inCountingDownEnergy)
        {
            int time = (int)Math.Truncate(DateUtil.GetTimeStamp());
            EasySaveManager.SaveInt(time, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "LastTime");
            GameManager.Instance().EnergySystem.CountDownEnergy();
        }
    }
    /// <summary>
    /// Gets the count of the current energy.
    /// </summary>
    /// <returns>The current energy count.</returns>
    public int GetCurrentEnergyCount(){
		return _currentEnergy;
	}
    /// <summary>
    /// Gets the current size of the energy.
    /// </summary>
    /// <returns>The current energy size.</returns>
    public int GetCurrentEnergySize(){
		return _size;
	}
    /// <summary>
    /// Determines whether this instance is energy space full..
    /// </summary>
    /// <returns><c>true</c> if this instance is energy space full; otherwise, <c>false</c>.</returns>
    public bool IsEnergySpaceFull(){
		return _currentEnergy >= _size;
    }
    /// <summary>
    /// Gets the the resume time.
    /// </summary>
    /// <returns>The the resume time.</returns>
    public int GetTheResumeTime(){
		// An exactly full space has nothing left to wait for.
		if (_size == _currentEnergy) {
			return 0;
		}

		int time = (int)Math.Truncate(DateUtil.GetTimeStamp ());
		// temp is what remains of the current interval; with second 1500 and 400 units since
		// _lastTime it is 1100.
		int temp = second - (time - _lastTime);

		// When the interval ends exactly now, every missing point counts as a full interval: size
		// 5 and energy 3 give 0 + 2*1500 = 3000.
		if (temp == 0) {
			return temp + (_size-_currentEnergy)*second;
		}

		if (_lastTime > 0) {
			// This is the rest of the current interval plus one interval per missing point after
			// the one in progress: 1100 + (5 - 4)*1500 = 2600 for energy 3.
			return temp + ( _size - (_currentEnergy+ 1) )*second;
		}
		return 0;
    }
    /// <summary>
    /// Sets the last time.
    /// </summary>
    /// <param name="time">Time.</param>
    public void SetLastTime(int time){
		_lastTime = time;
    }
    /// <summary>
    /// Counts down to add energy.
    /// </summary>
    public void CountDownToAddEnergy(){
		if (IsEnergySpaceFull ()) {
			return;
		}

		int time = (int)Math.Truncate(DateUtil.GetTimeStamp ());

		// The label shows the remaining time only within the interval and outside the loader and
		// empty scenes.
		if ((time - _lastTime <= second)&&(Application.loadedLevelName != "LoaderScene" && Application.loadedLevelName != "Empty")) {
			NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateTimeToResumeLabel, 
				DateUtil.FormatTime (second-(time - _lastTime))
			);
		}
		// After a full interval one point is added, and LastTime moves forward by exactly one
		// interval rather than to now, so any surplus time carries into the next point.
		if (time - _lastTime >= second) {
			AddEnergy(1);

            if (Application.loadedLevelName == "UITest") { 
                    NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel, null);//add energy,send mseeage
            }
            if (ConnectionManager.Instance.Account != string.Empty)
            {
                // LastTime is saved before CountDownEnergy, so that call reloads the advanced
                // value into _lastTime whenever the space is still not full.
                EasySaveManager.SaveInt(_lastTime + second, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "LastTime");
                GameManager.Instance().EnergySystem.CountDownEnergy();

                Dictionary<string, string> dic = new Dictionary<string, string>();
                dic.Add("energy_time", (_lastTime + second).ToString());
                ConnectionManager.Instance.SentEnergyTimeRequest(dic);
            }
        }
    }
    /// <summary>
    /// Serialize this instance.
    /// </summary>
    public void Serialize(){
    }
    /// <summary>
    /// Deserialize this instance.
    /// </summary>
    public void Deserialize(){
		//From EasySaveManager
		CheckEnerySpace ();
    }
	/// <summary>
	/// Loads size, then energy, then LastTime, and seeds any missing entry with a default and saves
	/// it; size comes first because InitEnergySpace clamps against _size.
	/// </summary>
	private void CheckEnerySpace(){

		//Size
		if (EasySaveManager.IsInfoExist (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "EnergySize")) {
			_size = EasySaveManager.LoadInt (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "EnergySize");
		} else {
			// A player without a saved size starts with a cap of 5.
			_size = 5;//user dont have energy
			EasySaveManager.SaveInt(_size,ConnectionManager.Instance.Account,FileEnum.PlayerInfo.ToString(),"EnergySize");
		}
		//Energy
		if (EasySaveManager.IsInfoExist (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "Energy")) {
			InitEnergySpace (EasySaveManager.LoadInt (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "Energy"));
		} else {
			// A missing energy entry starts at 5, which fills the default cap.
			int temp = 5;
            if (ConnectionManager.Instance.Account != string.Empty)
            {
                EasySaveManager.SaveInt(temp, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString(), "Energy");

            }
			InitEnergySpace (temp);
		}
		//time
		if (EasySaveManager.IsInfoExist (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "LastTime")) {
			_lastTime = EasySaveManager.LoadInt (ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "LastTime");
		} else {
			// Without a saved LastTime the countdown starts from now, and that value is saved and
			// sent to the server.
			_lastTime = (int)Math.Truncate(DateUtil.GetTimeStamp ());
			EasySaveManager.SaveInt (_lastTime, ConnectionManager.Instance.Account, FileEnum.PlayerInfo.ToString (), "LastTime");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("energy_time", _lastTime.ToString());
            ConnectionManager.Instance.SentEnergyTimeRequest(dic);
        }
	}
	//init new energy
	public void InitNewEnergy(){
		if (!IsEnergySpaceFull()) {
			int time = (int)Math.Truncate(DateUtil.GetTimeStamp ());
			if(time >= _lastTime){
				// Whole intervals since LastTime: 3200 units with second 1500 give 2 points, and
				// _lastTime advances by 3000, keeping 200 toward the next point.
				int extraEnergy = (time - _lastTime) / second;
				if(extraEnergy > 0){
					// AddEnergy clamps at the cap, so a long absence still only fills the space.
					AddEnergy (extraEnergy);//add energy
                    if (Application.loadedLevelName == "UITest") {
                        NotifyUtil.SendNotifyToUI(UIMessageEnum.OnUpdateLivesLabel, null);//add energy,send mseeage
                    }

                    _lastTime = _lastTime + (extraEnergy*second);
					EasySaveManager.SaveInt(_lastTime,ConnectionManager.Instance.Account,FileEnum.PlayerInfo.ToString(),"LastTime");

                    Dictionary<string, string> dic = new Dictionary<string, string>();
                    dic.Add("energy_time", _lastTime.ToString());
                    ConnectionManager.Instance.SentEnergyTimeRequest(dic);

                }
				// If the space is still short of the cap after crediting, the timer is started.
				if (!IsEnergySpaceFull ()) {//no energy

					GameManager.Instance().EnergySystem.CountDownEnergy ();
				}
			}else{
				// A clock earlier than LastTime credits nothing; it only logs and restarts the
				// countdown from the saved LastTime.
				Debug.Log ("you had changed the local time! "+time+" "+_lastTime);
                GameManager.Instance().EnergySystem.CountDownEnergy();
            }
		}

	}
}
