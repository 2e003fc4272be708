/*
 * Holds lookups for the play field and battle field layout. The pet root group gives the battle
 * field UIAnchor, and the scene's tk2d camera anchor gives the TileGameLayout beneath it.
 */
using UnityEngine;

public class LayoutManager : MonoBehaviour
{
    #region Variables

    tk2dCameraAnchor _playFieldAnchor;
    Transform _petRootTransform;
    UIAnchor _battleFieldAnchor;

    TileGameLayout _tileGameLayout;
    #endregion

    #region Awake & Update

    void Start()
    {

    }

    void Update()
    {

    }

    #endregion

    #region Init

    void InitLayoutManager()
    {
        _petRootTransform = GameObjectUtil.FindObjectByType<PetRootGroup>().transform;
        // Takes the first UIAnchor found under the pet root.
        _battleFieldAnchor = _petRootTransform.GetComponentInChildren<UIAnchor>();


        _playFieldAnchor = GameObjectUtil.FindObjectByType<tk2dCameraAnchor>();
        _tileGameLayout = _playFieldAnchor.GetComponentInChildren<TileGameLayout>();
    }

    #endregion
}
