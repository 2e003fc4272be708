/*
 * Runs the game's economy through GameSession, checking coins, items, purchases, lives, area
 * unlocks and push coins. Most tests start from Map, a guest on the map with the daily panel
 * closed. They mix host command scripts with direct calls on the live ItemSystem, EnergySystem and
 * ConnectionManager, then read the save back through EasySaveManager under the account's
 * PlayerInfo keys. Money purchases set CmBillingAndroid.AnswerPaidForTest only inside try blocks
 * and clear it in finally, so a failing assertion cannot leave it set. Expected figures start from
 * the guest's 88 coins, 5 lives and one life item.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>Coins, items, purchases through billing, energy, push coins.</summary>
public class EconomyTests
{
    /// <summary>A guest on the map, the daily reward panel closed.</summary>
    private static GameSession Map(string dataDir = null)
    {
        // A null dataDir gives a fresh save folder; passing an earlier session's folder starts a
        // second login on its save.
        GameSession game = new GameSession(true, dataDir);
        // Three seconds for the login button, five for the map, then the daily reward panel is
        // closed.
        game.Run("seconds 3\nclick GuestButton\nseconds 5\nclick _closeButton\nseconds 1");
        return game;
    }

    private static ItemSystem Items
    {
        get { return GameManager.Instance().ItemSystem; }
    }

    private static EnergySystem Energy
    {
        get { return GameManager.Instance().EnergySystem; }
    }

    /// <summary>
    /// These properties look the object up on every read: each new session resets the engine and
    /// the static fields, so a reference kept from an earlier session would no longer be the live
    /// one.
    /// </summary>
    private static ConnectionManager Connection
    {
        get { return Object.FindObjectOfType<ConnectionManager>(); }
    }

    private static string Account
    {
        get { return Connection.Account; }
    }

    private static int Now
    {
        // Whole seconds of DateUtil's timestamp, the unit these tests write into LastTime when
        // they backdate it.
        get { return (int)Math.Truncate(DateUtil.GetTimeStamp()); }
    }

    [Fact]
    public void ShopBuyChargesThePriceAddsTheItemAndShowsSuccess()
    {
        using (GameSession game = Map())
        {
            int hammers = Items.GetItemCount(ItemType.Hammer);
            string shop = game.Run("click _shopButton\nseconds 2\nclick ItemComponent3\nseconds 1\nshow");
            // The hammer's price is 88 - 73 = 15.
            Assert.Contains("_coinLabel: 73", shop);
            Assert.Contains("panel BuySuccessPanel", shop);
            Assert.Equal(hammers + 1, Items.GetItemCount(ItemType.Hammer));
            Assert.Equal(73, EasySaveManager.LoadInt(Account, "PlayerInfo", "Coin"));
        }
    }

    [Fact]
    public void PriceCheckLetsExactlyThePriceBuyAndOneCoinShortOpensTheCoinTip()
    {
        using (GameSession game = Map())
        {
            // Leaves exactly 15 coins, the hammer's price, so the buy lands on 0. Then 14, one
            // coin short, opens the coin tip and charges nothing.
            Items.RemoveCoin(88 - 15);
            game.Run("click _shopButton\nseconds 2\nclick ItemComponent3\nseconds 1\nclick _closeButton\nseconds 1");
            Assert.Equal(0, Items.GetAllCoin());
            Items.AddCoin(14);
            string tip = game.Run("click ItemComponent3\nseconds 1\nshow");
            Assert.Contains("panel TipsforBuyCoinPanel", tip);
            Assert.Equal(14, Items.GetAllCoin());
            // The tip's yes leads on to the coin packs, whose first is labelled 60 Coins.
            Assert.Contains("_coinName: 60 Coins", game.Run("click _yesButton\nseconds 2\nshow"));
        }
    }

    [Fact]
    public void BackpackBuyOfAMissingItemGoesThroughSureBuyAndStacksOnRepeat()
    {
        using (GameSession game = Map())
        {
            Assert.Equal(0, Items.GetItemCount(ItemType.VerticalMagicStick));
            string sure = game.Run("click _backPackButton\nseconds 2\nclick LevelItemComponent8\nseconds 1\nshow");
            // The stick is missing, so the click goes through the sure-buy panel: price 12, then
            // 88 - 12 = 76 after yes.
            Assert.Contains("_priceLabel: 12", sure);
            Assert.Contains("_coinLabel: 76", game.Run("click _yesButton\nseconds 1\nshow"));
            Assert.Equal(1, Items.GetItemCount(ItemType.VerticalMagicStick));
            // The second stick comes from the shop (ItemComponent5).
            game.Run("click _closeButton\nseconds 1\nclick _shopButton\nseconds 2\nclick ItemComponent5\nseconds 1");
            Assert.Equal(2, Items.GetItemCount(ItemType.VerticalMagicStick));
            string saved = EasySaveManager.LoadString(Account, "PlayerInfo", "Item");
            // The save is a comma list of entries. A repeat buy must update the one entry starting
            // 6_ rather than append another.
            Assert.Single(Array.FindAll(saved.Split(','), e => e.StartsWith("6_")));
        }
    }

    [Fact]
    public void PlayingALevelCostsOneLife()
    {
        using (GameSession game = Map())
        {
            // TkChooseLevel-0 is level 1, loaded as scene Lv_001 after five seconds.
            string level = game.Run("click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 5\nshow");
            Assert.Contains("scene Lv_001", level);
            Assert.Equal(4, Energy.GetCurrentEnergyCount());
            Assert.Equal(4, EasySaveManager.LoadInt(Account, "PlayerInfo", "Energy"));
        }
    }

    [Fact]
    public void OneLifeComesBackAfter1500SecondsWithTheCountdownOnTheMap()
    {
        using (GameSession game = Map())
        {
            Energy.RemoveEnergy(1);
            // One interval is 1500 s (25:00). Two seconds after losing a life, the label reads
            // 24:58; the pattern also allows 25:00.
            Assert.Matches("_timeToResumeLabel: 2[45]:[0-9][0-9]", game.Run("seconds 2\nshow"));
            // LastTime is backdated 1495 s and the countdown forced, leaving about 5 s. The label
            // shows 00:03 to 00:05 and no life is back yet.
            EasySaveManager.SaveInt(Now - 1495, Account, "PlayerInfo", "LastTime");
            Energy.CountDownEnergy();
            Assert.Matches("_timeToResumeLabel: 00:0[3-5]", game.Run("seconds 2\nshow"));
            Assert.Equal(4, Energy.GetCurrentEnergyCount());
            int last = Now - 1500;
            // At exactly 1500 s one life returns. LastTime moves forward by one interval (last +
            // 1500), not to the current time.
            EasySaveManager.SaveInt(last, Account, "PlayerInfo", "LastTime");
            Energy.CountDownEnergy();
            Assert.Contains("_livesLabel: 5", game.Run("seconds 2\nshow"));
            Assert.Equal(5, Energy.GetCurrentEnergyCount());
            Assert.Equal(last + 1500, EasySaveManager.LoadInt(Account, "PlayerInfo", "LastTime"));
        }
    }

    [Fact]
    public void LoginCatchesUpWholeIntervalsAndKeepsTheRemainder()
    {
        string dir;
        // 4000 s ago holds two whole 1500 s intervals and 1000 s left over.
        int last = Now - 4000;
        using (GameSession game = Map())
        {
            // The folder is kept so the second session logs in on the same save.
            dir = game.DataDir;
            Energy.RemoveEnergy(4);
            game.Run("seconds 1");
            EasySaveManager.SaveInt(last, Account, "PlayerInfo", "LastTime");
        }
        using (GameSession game = Map(dataDir: dir))
        {
            // Five lives minus four is 1, plus two caught-up lives is 3. LastTime advances by
            // 3000, so the leftover 1000 s still count toward the next life.
            Assert.Equal(3, Energy.GetCurrentEnergyCount());
            Assert.Equal(last + 3000, EasySaveManager.LoadInt(Account, "PlayerInfo", "LastTime"));
        }
    }

    [Fact]
    public void WithNoLivesPlayOffersTheOwnedLifeItemWhoseHandlerAddsALifeAndStartsTheLevel()
    {
        using (GameSession game = Map())
        {
            Energy.RemoveEnergy(5);
            Assert.Equal(1, Items.GetItemCount(ItemType.FiveMoreLife));
            // With no lives and the life item owned, Play offers to use it.
            Assert.Contains("panel SureUsePanel", game.Run("click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 1\nshow"));
            // Yes adds one life and consumes the item. The level then starts and spends that life,
            // which is why the count ends at 0.
            Assert.Contains("_livesLabel: 1", game.Run("click _yesButton\nseconds 0.5\nshow"));
            Assert.False(Items.HasItem(ItemType.FiveMoreLife));
            Assert.Contains("scene Lv_001", game.Run("seconds 5\nshow"));
            Assert.Equal(0, Energy.GetCurrentEnergyCount());
        }
    }

    [Fact]
    public void WithNoLivesAndNoLifeItemPlayOffersToBuyOneForCoins()
    {
        using (GameSession game = Map())
        {
            Energy.RemoveEnergy(5);
            Items.RemoveItem(ItemType.FiveMoreLife);
            Assert.Contains("_priceLabel: 50", game.Run("click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 1\nshow"));
            Assert.Contains("scene Lv_001", game.Run("click _yesButton\nseconds 6\nshow"));
            // 88 - 50 for the bought life.
            Assert.Equal(38, Items.GetAllCoin());
            Assert.Equal(0, Energy.GetCurrentEnergyCount());
        }
    }

    [Fact]
    public void M7_LoseScreenWithNoLivesUsesTheOwnedLifeItemThenBuysOneAndReplaysThroughLevelInfo()
    {
        using (GameSession game = Map())
        {
            game.Run("click TkChooseLevel-0\nseconds 1\nclick _startButton\nseconds 6");
            Energy.RemoveEnergy(5);
            for (int round = 0; round < 2; round++)
            {
                // LoseGame sent to ConditionManager makes the level count as lost. Round 0 uses
                // the owned life item; round 1, with none left, buys one for 50 (88 - 50 = 38).
                // Each round returns through LevelInfoPanel to replay.
                Object.FindObjectOfType<ConditionManager>().SendMessage("LoseGame");
                string offer = game.Run("seconds 1\nclick _sureButton\nseconds 1\nshow");
                Assert.Contains(round == 0 ? "panel SureUsePanel" : "panel SureBuyPanel", offer);
                Assert.Contains("panel LevelInfoPanel", game.Run("click _yesButton\nseconds 1\nshow"));
                Assert.Contains("scene Lv_001", game.Run("click _startButton\nseconds 6\nshow"));
                Assert.False(Items.HasItem(ItemType.FiveMoreLife));
                Assert.Equal(0, Energy.GetCurrentEnergyCount());
            }
            Assert.Equal(38, Items.GetAllCoin());
        }
    }

    [Fact]
    public void BackpackUseOfALifeItemIsRefusedWhileLivesAreFull()
    {
        using (GameSession game = Map())
        {
            game.Run("click _backPackButton\nseconds 2");
            // With full lives the item is refused and kept.
            string full = game.Run("click BackItemComponent7\nseconds 1\nclick _yesButton\nseconds 0.5\nshow");
            Assert.Contains("notice: Your lives are full", full);
            Assert.Equal(1, Items.GetItemCount(ItemType.FiveMoreLife));
            // After two lives are lost (3 left), yes on the still-open panel uses the item: 3 + 1
            // = 4.
            Energy.RemoveEnergy(2);
            game.Run("click _yesButton\nseconds 1");
            Assert.Equal(4, Energy.GetCurrentEnergyCount());
            Assert.False(Items.HasItem(ItemType.FiveMoreLife));
        }
    }

    [Fact]
    public void CoinPackUnpaidGrantsNothingAndPaidCreditsThePack()
    {
        using (GameSession game = Map())
        {
            // Unpaid, the pack credits nothing.
            string unpaid = game.Run("click _addCoinButton\nseconds 2\nclick CoinComponent1\nseconds 1\nshow");
            Assert.Contains("_coinLabel: 88", unpaid);
            Assert.DoesNotContain("BuySuccessPanel", unpaid);
            try
            {
                CmBillingAndroid.AnswerPaidForTest = true;
                string paid = game.Run("click CoinComponent1\nseconds 1\nshow");
                // 88 + 60 for the first coin pack.
                Assert.Contains("_coinLabel: 148", paid);
                Assert.Contains("panel BuySuccessPanel", paid);
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            Assert.Equal(148, EasySaveManager.LoadInt(Account, "PlayerInfo", "Coin"));
        }
    }

    [Fact]
    public void FirstChargePackUnpaidGrantsNothingAndPaidGivesCoinsAndThreeOfEachItem()
    {
        using (GameSession game = Map())
        {
            int hammers = Items.GetItemCount(ItemType.Hammer), steps = Items.GetItemCount(ItemType.FiveMoreSteps);
            // The first click opens the first-charge panel; the second, on its button of the same
            // name, buys and is left unpaid.
            game.Run("click firstChargeButton\nseconds 2\nclick firstChargeButton\nseconds 1");
            Assert.Equal(88, Items.GetAllCoin());
            Assert.Equal(hammers, Items.GetItemCount(ItemType.Hammer));
            try
            {
                CmBillingAndroid.AnswerPaidForTest = true;
                Assert.Contains("panel BuySuccessPanel", game.Run("click firstChargeButton\nseconds 1\nshow"));
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            // Paid: 88 + 60 coins, three more of each item, and firstPaied set.
            Assert.Equal(148, Items.GetAllCoin());
            Assert.Equal(hammers + 3, Items.GetItemCount(ItemType.Hammer));
            Assert.Equal(steps + 3, Items.GetItemCount(ItemType.FiveMoreSteps));
            Assert.True(Connection.firstPaied);
        }
    }

    [Fact]
    public void RemoveAdsUnpaidShowsTheFailureAndPaidTurnsAdsOff()
    {
        using (GameSession game = Map())
        {
            // Unpaid, a failure notice shows and ads stay on.
            string unpaid = game.Run("click deleteAdvButton\nseconds 1\nclick removeButton\nseconds 0.5\nshow");
            Assert.Contains("notice: Purchase failed", unpaid);
            Assert.True(Connection.advEnabled);
            try
            {
                CmBillingAndroid.AnswerPaidForTest = true;
                Assert.DoesNotContain("panel RemoveAdsPanel", game.Run("click removeButton\nseconds 1\nshow"));
            }
            finally
            {
                CmBillingAndroid.AnswerPaidForTest = false;
            }
            Assert.False(Connection.advEnabled);
        }
    }

    [Fact]
    public void LifeCapacityCosts288CoinsAndIsRefusedWhenShort()
    {
        using (GameSession game = Map())
        {
            // The panel is opened directly. With 88 coins, under 288, yes opens the coin tip and
            // capacity stays 5.
            PanelController.DisplayPanel(UIPanelEnum.AddLifeForeverPanel, new WindowInfo());
            Assert.Contains("panel TipsforBuyCoinPanel", game.Run("seconds 1\nclick _yesButton\nseconds 1\nshow"));
            Assert.Equal(5, Energy.GetCurrentEnergySize());
            game.Run("click _closeButton\nseconds 1");
            Items.AddCoin(300);
            PanelController.DisplayPanel(UIPanelEnum.AddLifeForeverPanel, new WindowInfo());
            // With 388 coins, 388 - 288 = 100. Capacity, and the lives shown, go from 5 to 9.
            string map = game.Run("seconds 1\nclick _yesButton\nseconds 1\nshow");
            Assert.Contains("_coinLabel: 100", map);
            Assert.Contains("_livesLabel: 9", map);
            Assert.Equal(9, EasySaveManager.LoadInt(Account, "PlayerInfo", "EnergySize"));
        }
    }

    /// <summary>Levels 1-9 (area 01) passed with one star each, the next level 010, and the map built again.</summary>
    private static GameSession MapAtTheAreaLock()
    {
        GameSession game = Map();
        for (int i = 1; i <= 9; i++)
        {
            // "00" + i gives the IDs 001 to 009.
            PlayerLevelData data = ConfigContext.Instance.GetPlayerInfoByID("00" + i);
            data.passed = true;
            data.locked = false;
            data.star = 1;
            ConfigContext.Instance.SavePlayerInfo(data);
        }
        ConfigContext.Instance.gameLevelData.newID = "010";
        // The map scene is reloaded so it is rebuilt from the edited progress.
        Loader.LoadScene("UITest");
        game.Run("seconds 6");
        return game;
    }

    [Fact]
    public void AreaUnlocksFor20CoinsWhenStarsAreShort()
    {
        using (GameSession game = MapAtTheAreaLock())
        {
            // Nine stars against the 18 needed open the buy panel.
            Assert.Contains("_starsOwnLabel: 9/18", game.Run("click CloudLock\nseconds 1\nshow"));
            Assert.Contains("_starLabel: 9/45", game.Run("click _buyButton\nseconds 2\nshow"));
            // Unlocking costs 20 coins: 88 - 20 = 68. The second area's entry turns to _1.
            Assert.Equal(68, Items.GetAllCoin());
            Assert.Equal("01_1,02_1,03_0,04_0,05_0", ConfigContext.Instance.GetAreaLockData());
        }
    }

    [Fact]
    public void EnoughKeysOpenTheAreaWithoutCoins()
    {
        using (GameSession game = MapAtTheAreaLock())
        {
            // Three keys open the area with no buy panel, and coins are left at 88.
            EasySaveManager.SaveInt(3, Account, "PlayerInfo", "AreaKeyCount");
            string map = game.Run("click CloudLock\nseconds 3\nshow");
            Assert.DoesNotContain("BuyAreaPanel", map);
            Assert.Contains("_starLabel: 9/45", map);
            Assert.Equal(88, Items.GetAllCoin());
        }
    }

    /// <summary>The push plug-in's delivery while the app is in the background, then the return to it.</summary>
    private static string Push(GameSession game, string payload)
    {
        // The push arrives between pause and resume, as when the app is in the background.
        return game.Run("pause\npush " + payload + "\nresume\nseconds 2\nshow");
    }

    [Fact]
    public void PushCoinsAreCreditedOncePerId()
    {
        using (GameSession game = Map())
        {
            // The u field is itself a JSON string holding 50 coins and the id p7.
            string payload = "{\"u\":\"{\\\"coins\\\":50,\\\"id\\\":\\\"p7\\\"}\"}";
            string first = Push(game, payload);
            Assert.Contains("panel RewardPanel", first);
            Assert.Contains("_coinLabel: 138", first);
            game.Run("click _closeButton\nseconds 1");
            // The same id again leaves 138; a new id, p8, credits another 50 (188).
            Assert.Contains("_coinLabel: 138", Push(game, payload));
            Assert.Contains("_coinLabel: 188", Push(game, payload.Replace("p7", "p8")));
        }
    }
}
