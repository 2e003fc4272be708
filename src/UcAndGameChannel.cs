/*
 * On Android, Init sets the exit flag and starts the UC Java pay class. Pay looks up the product's
 * fee code and price, then calls the static Pay with a fixed title string. The product id goes in
 * the last slot only for the YD operator; other operators get an empty string. Exit calls the Java
 * Exit, then quits the application.
 */
using UnityEngine;

public class UcAndGameChannel : ChannelBase
{
    public UcAndGameChannel()
    {
    }

    private AndroidJavaClass jc;

    public override void Init(string _appId, string _appKey)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            _hasExit = true;
            jc = new AndroidJavaClass("com.company.uc.UcPay");
            jc.CallStatic("Init");
        }
    }

    public override void Pay(string _productId)
    {
        if (Application.platform == RuntimePlatform.Android && jc != null)
        {
            string feeUrl = GameManager.Instance().ItemSystem.GetPurchaseMarkById(_productId);
            string price = GameManager.Instance().ItemSystem.GetPurchasePropertyById(_productId).price.ToString();

            if (BillingManager.Instance.GetTelecomsOperator() == TelecomsOperatorEnum.YD)
            {
                jc.CallStatic("Pay", new object[] { "魔法奇缘", price, feeUrl, _productId, _productId });
            }
            else
            {
                jc.CallStatic("Pay", new object[] { "魔法奇缘", price, feeUrl, _productId, string.Empty });
            }

        }
    }
    public override void MoreApp()
    {
    }

    /// <summary>
    /// Needs jc from Init on Android, which is also the only place hasExit is turned on.
    /// </summary>
    public override void Exit()
    {
        base.Exit();
        jc.CallStatic("Exit");
        Application.Quit();
    }
}
