/*
 * Holds a login type and a button transform for one login button; it has no behaviour of its own.
 */
using UnityEngine;

public class LoginButtonComponent : GameBaseComponent
{
    public LoginTypeEnum loginEnum;
    public Transform buttonTran;
}
