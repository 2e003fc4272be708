/*
 * Shows an anger meter by turning on the first N sprites of a list. Callers use
 * SetAngrySpriteValue, which passes the value to the write-only UpdateAngryValue setter.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AngryComponent : GameBaseComponent
{
    public List<UISprite> _spriteList;
    Transform _enemyAngryParticle;
    float _moveTime = 1.0f;
    public int UpdateAngryValue
    {
        set
        {
            // Nothing changes when the value is -1 or the list has fewer sprites than the round
            // maximum, so the previous display stays visible.
            if(value == -1 || _spriteList == null || 
                _spriteList.Count < TileGameManager.Instance.RoundMax)
            {
                return;
            }
            if(value == 0 || value > 4)
            {
                foreach(UISprite spr in _spriteList)
                {
                    spr.enabled = false;
                }
            }
            else
            {
                // For value 2 and four sprites, indexes 0 and 1 are enabled and 2 and 3 are
                // disabled.
                for(int i=0;i<_spriteList.Count;i++)
                {
                    if(i<value)
                    {
                        _spriteList[i].enabled = true;
                    }
                    else
                    {
                        _spriteList[i].enabled = false;
                    }
                }
            }
            return;
        }
    }
    public void SetAngrySpriteValue(int value)
    {
        UpdateAngryValue = value;
    }
}
