/*
 * Opens, by name through the UI component, forms the game never opens itself, and checks that each
 * builds, shows its data, answers its buttons and closes. Started returns a Game that has run its
 * start. Open waits a tenth of a second for the form and returns its logic as the requested type,
 * so each test reads the form as soon as it is shown. Some forms receive user data: a
 * WindBloodFormData built by reflection, or a ball entity spawned on the spot. The buff store row
 * is instead built by hand. Drop turns a prop drag into a drag between two world positions.
 */
using System;
using System.Linq;
using DalviRia;
using Host;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Entity = UnityGameFramework.Runtime.Entity;
using UIFormLogic = UnityGameFramework.Runtime.UIFormLogic;
using Xunit;

namespace Tests
{
    // Screens that nothing in the code opens, opened by name as the code opens screens
    public class UnopenedFormTests
    {
        /// <summary>
        /// Two seconds let the start procedures reach the first screen, so forms open on a running
        /// game.
        /// </summary>
        private static Game Started()
        {
            Game game = new Game();
            game.Run("wait 2");
            return game;
        }

        private static T Open<T>(Game game, string name, object userData = null) where T : UIFormLogic
        {
            // The form loads on a later frame, so the wait must come before GetUIForm is asked for
            // it.
            GameEntry.UI.OpenUIForm(name, userData);
            game.Run("wait 0.1");
            // The cast throws if the form's logic is not a T, which doubles as a check of the
            // form's type.
            return (T)GameEntry.UI.GetUIForm(name).Logic;
        }

        [Fact]
        public void EmptyFormsOpenShowAndClose()
        {
            using (Game game = Started())
            {
                // Each name must open a logic class of the same name that is shown, and after
                // closing be inactive and gone from the UI component.
                foreach (string name in new[] { UIType.LevelChoseForm, UIType.EndlessForm, UIType.BuffStoreForm, UIType.PropBuyForm, "GuideCombo", "GuideEnergy", "GuideProps", "GuideTreasure", "GuideVirus" })
                {
                    UGuiForm form = Open<UGuiForm>(game, name);
                    Assert.Equal(name, form.GetType().Name);
                    Assert.True(form.gameObject.activeInHierarchy);
                    GameEntry.UI.CloseUIForm(form.UIForm);
                    Assert.False(form.gameObject.activeSelf);
                    Assert.Null(GameEntry.UI.GetUIForm(name));
                }
            }
        }

        [Fact]
        public void InitFormShowsItsSpineUntilTheFirstScreenHidesIt()
        {
            using (Game game = new Game())
            {
                // Looked up before the start runs: the init form exists from the first frame and
                // already holds its spine.
                GameObject init = GameObject.Find("UI/UI Form Instances/UIInit");
                Assert.NotNull(init.GetComponent<InitForm>().InitSpine);
                // Two seconds later the first screen has hidden it.
                game.Run("wait 2");
                Assert.False(init.activeSelf);
            }
        }

        [Fact]
        public void TouchFormJoystickAimsTheBatteryAndFiresInAGame()
        {
            using (Game game = new Game())
            {
                // A game must be running for the joystick to have a battery to aim.
                game.Play(1, 2);
                Open<UGuiForm>(game, UIType.TouchForm);
                RectTransform knob = (RectTransform)Session.Find("TouchForm(Clone)/JoystickBg/Joystick").transform;
                Transform dir = Session.Find("TouchForm(Clone)/JoystickBg/JoyDir").transform;

                // the joystick rests 600 pixels below the middle; the finger moves 100 to the right and 30 up
                game.Run("down 540 360", "down 640 390");
                // The move (100, 30) is about 104 pixels long, yet the knob stops 54 along it, so
                // 54 is the knob's reach. JoyDir points along the move.
                Assert.Equal(54f, knob.anchoredPosition.magnitude, 3);
                Assert.True(Vector3.Distance(new Vector3(100f, 30f, 0f).normalized, dir.up) < 0.001f);
                // the battery turns along the knob on the map plane
                Assert.True(Vector3.Distance(new Vector3(100f, 0f, 30f).normalized, GameBulletinBord.FireManager.CurrBattery.CachedTransform.forward) < 0.01f);
                // From the same press point, (560, 380) is an offset of (20, 20), about 28 long
                // and within reach, so the knob follows it exactly.
                game.Run("down 560 380");
                Assert.Equal(new Vector2(20f, 20f), knob.anchoredPosition);
                // Lifting the finger recentres the knob and fires exactly one shot.
                game.Run("up 560 380");
                Assert.Equal(Vector2.zero, knob.anchoredPosition);
                Assert.Single(GameBulletinBord.FireManager.GetActiveFireList());
            }
        }

        [Fact]
        public void ProgressChoseFormAsksBeforeARestartClosesAndContinuesTheGame()
        {
            using (Game game = Started())
            {
                ProgressChoseForm form = Open<ProgressChoseForm>(game, UIType.ProgressChoseForm);
                // Restart first asks through the choice tip; its left button closes the tip and
                // leaves the progress form open.
                game.Run("click ProgressChoseForm(Clone)/ReStartBtn", "wait 0.2");
                Assert.Contains("重新开始会覆盖你的游戏进度，仍然要选择重新开始吗？", game.Run("show ChoseTipForm(Clone)"));
                game.Run("click ChoseTipForm(Clone)/leftBtn", "wait 0.1");
                Assert.Null(GameEntry.UI.GetUIForm(UIType.ChoseTipForm));
                game.Run("click ProgressChoseForm(Clone)/CloseBtn", "wait 0.2");
                Assert.Null(GameEntry.UI.GetUIForm(UIType.ProgressChoseForm));

                Open<ProgressChoseForm>(game, UIType.ProgressChoseForm);
                // Continue stores procedure id 1 and leaves the main procedure.
                game.Run("click ProgressChoseForm(Clone)/ContinueBtn", "wait 0.2");
                Assert.Equal(1, Constant.ProcedureData.ProdedureId);
                Assert.IsNotType<ProcedureMain>(GameEntry.Procedure.CurrentProcedure);
            }
        }

        [Fact]
        public void NovicePackFormShowsPackOneAndBuyingGrantsItWithNoPayment()
        {
            using (Game game = Started())
            {
                Open<NovicePackForm>(game, UIType.NovicePackForm);
                // The dump lists the pack title and each item name followed by its count; \r is
                // stripped so the newline-indented expected text matches.
                string shown = game.Run("show NovicePackForm(Clone)");
                Assert.Contains("TitleText \"新手礼包\"", shown);
                foreach (string item in new[] { "金币\"\n      PackNumBg\n        PackNum \"1000", "特效药\"\n      PackNumBg\n        PackNum \"3", "转盘卡\"\n      PackNumBg\n        PackNum \"2", "炮位卡\"\n      PackNumBg\n        PackNum \"1", "同色消除\"\n      PackNumBg\n        PackNum \"3" })
                {
                    Assert.Contains(item, shown.Replace("\r", ""));
                }
                // Balances are kept so they can be compared after the prompt is first declined and
                // then accepted.
                int coins = GameEntry.Coin.CoinSum;
                int same = GameEntry.Props.GetPropNum(PropType.SameColorElimination);

                game.Run("click NovicePackForm(Clone)/BuyBtn", "wait 0.2");
                Assert.Contains("是否花费6元购买礼包？", game.Run("show ChoseTipForm(Clone)"));
                // The left button declines the 6-yuan prompt, and no coins are given.
                game.Run("click ChoseTipForm(Clone)/leftBtn", "wait 0.2");
                Assert.Equal(coins, GameEntry.Coin.CoinSum);
                // Accepting grants the pack at once: 1000 coins and 3 same-color props.
                game.Run("click NovicePackForm(Clone)/BuyBtn", "wait 0.2", "click ChoseTipForm(Clone)/rightBtn", "wait 0.2");
                Assert.Equal(coins + 1000, GameEntry.Coin.CoinSum);
                Assert.Equal(same + 3, GameEntry.Props.GetPropNum(PropType.SameColorElimination));

                game.Run("click NovicePackForm(Clone)/CloseBtn", "wait 0.2");
                Assert.Null(GameEntry.UI.GetUIForm(UIType.NovicePackForm));
            }
        }

        [Fact]
        public void PropChoseFormPrepicksFourPropsSwapsADroppedOneAndGoesOnToTheMap()
        {
            using (Game game = Started())
            {
                PropChoseForm form = Open<PropChoseForm>(game, "PropChoseForm");
                // The slots' prop types must match the chosen list in order, and each slot must
                // show its prop's name.
                ChosenProp[] slots = form.ChosenPropFather.GetComponentsInChildren<ChosenProp>();
                Assert.Equal(slots.Select(s => s.PropType), GameEntry.Props.ChosenPropList);
                Assert.All(slots, s => Assert.Equal(GameEntry.Props.GetPropsName(s.PropType), s.ChosenPropName.text));
                Assert.Equal(4, GameEntry.Props.ChosenPropList.Distinct().Count());
                // The four picks are distinct props, each between Dye and Revival.
                Assert.All(GameEntry.Props.ChosenPropList, p => Assert.InRange(p, PropType.Dye, PropType.Revival));
                // The list below offers all five props, each with its count, which is zero on a
                // fresh save.
                Assert.Equal(new[] { "染色:0", "同色消除:0", "全屏消除:0", "乾坤一掷:0", "复活:0" }, form.ToBeChoseScrollView.GetComponentsInChildren<PropSolt>().Select(p => p.transform.Find("PropNameAndNum").GetComponent<Text>().text));
                Assert.DoesNotContain("Exception", game.Log);

                // a prop not chosen yet, dropped on the first slot, takes its place; dropped on another slot it is refused
                PropSolt free = form.ToBeChoseScrollView.GetComponentsInChildren<PropSolt>().Single(s => !GameEntry.Props.ChosenPropList.Contains(s.PropType));
                PropType second = slots[1].PropType;
                // Dropping the free prop on the first slot replaces that slot's prop, and the
                // chosen list keeps four entries.
                Drop(free, slots[0]);
                Assert.Equal(free.PropType, slots[0].PropType);
                Assert.Contains(free.PropType, GameEntry.Props.ChosenPropList);
                Assert.Equal(4, GameEntry.Props.ChosenPropList.Count);
                // Dropping the same prop on the second slot is refused because it is already
                // chosen: the slot keeps its prop and a tip names the prop.
                Drop(free, slots[1]);
                Assert.Equal(second, slots[1].PropType);
                Assert.Contains(GameEntry.Props.GetPropsName(free.PropType) + "道具已经存在选择的列表中", game.Run("wait 0.1", "show NormalTipForm(Clone)"));

                // OK closes the form and opens the map.
                game.Run("click PropChoseForm(Clone)/OkBtn", "wait 0.3");
                Assert.Null(GameEntry.UI.GetUIForm("PropChoseForm"));
                Assert.NotNull(GameEntry.UI.GetUIForm(UIType.MapUIForm));

                // opened again: the chosen list holds this opening's four picks only
                form = Open<PropChoseForm>(game, "PropChoseForm");
                Assert.Equal(form.ChosenPropFather.GetComponentsInChildren<ChosenProp>().Select(s => s.PropType), GameEntry.Props.ChosenPropList);
            }
        }

        // the finger takes the prop from the list and lets it go over the slot (UI units are screen pixels)
        private static void Drop(PropSolt solt, ChosenProp slot)
        {
            // Drags the prop's object by the world-space offset from it to the slot. Because UI
            // units are screen pixels, that offset is also the finger's path.
            EventSystem.current.Drag(solt.gameObject, slot.transform.position - solt.transform.position);
        }

        [Fact]
        public void WindBloodFormFloatsTheHealthChangeUpAndCloses()
        {
            using (Game game = Started())
            {
                // The data type is looked up by name in the game's assembly and built from a
                // position and an amount.
                Type data = typeof(HPForm).Assembly.GetType("DalviRia.WindBloodFormData");
                Open<UGuiForm>(game, "WindBloodForm", Activator.CreateInstance(data, new Vector3(100f, 200f, 0f), 5));
                Text text = Session.Find("WindBloodForm(Clone)/text").GetComponent<Text>();
                // A gain of 5 prints +5 in green.
                Assert.Equal("+5", text.text);
                Assert.Equal((0f, 1f, 0f), (text.color.r, text.color.g, text.color.b));
                // Just after opening, the text sits 20 to 30 above the y of 200 it was given.
                Assert.InRange(text.transform.position.y, 220f, 230f);
                // After two seconds the form has closed itself, and the text has risen to 280, 80
                // above its start, and faded out.
                game.Run("wait 2");
                Assert.Null(GameEntry.UI.GetUIForm("WindBloodForm"));
                Assert.Equal(280f, text.transform.position.y, 3);
                Assert.Equal(0f, text.color.a, 3);

                // The Text kept from the first opening is read again, which shows the form reuses
                // it; a loss of 3 prints -3 in red.
                Open<UGuiForm>(game, "WindBloodForm", Activator.CreateInstance(data, new Vector3(0f, 0f, 0f), -3));
                Assert.Equal("-3", text.text);
                Assert.Equal((1f, 0f, 0f), (text.color.r, text.color.g, text.color.b));
            }
        }

        [Fact]
        public void HPFormFollowsItsBallAndClosesWhenItsHealthIsGone()
        {
            using (Game game = Started())
            {
                // A fresh serial id keeps the ball's id apart from the ids already in use.
                int id = EntityExtension.GenerateSerialId(GameEntry.Entity);
                BallDate ballData = new BallDate(id, BallType.normal, BallColor.red, 0, false, false);
                ballData.SetDisplay(true);
                // The red normal ball is shown synchronously so that it exists before the form
                // opens with it as its data.
                Entity entity = (Entity)GameEntry.Entity.ShowEntitySynchronous(id, typeof(Ball).Assembly.GetType("DalviRia.Normal"), AssetUtility.GetJsAsset(BallType.normal, BallColor.red), "red", ballData);
                Ball ball = (Ball)entity.Logic;
                // World (2, 0, 1) maps to (128, 64) on the form: 64 UI units per world unit, with
                // world z giving the form's y.
                ball.CachedTransform.position = new Vector3(2f, 0f, 1f);

                // The (object) cast passes the ball as the form's user data.
                HPForm form = Open<HPForm>(game, UIType.HPForm, (object)ball);
                // A red normal ball starts with 30 health, which fills the slider.
                Assert.Equal(30f, form.HpSlider.maxValue);
                Assert.Equal(30f, form.HpSlider.value);
                Assert.True(Vector3.Distance(new Vector3(128f, 64f, 0f), form.transform.localPosition) < 0.01f);
                // Moving the ball to (-1, 0, 0) moves the form to (-64, 0) within 0.1 seconds, so
                // the form follows its ball.
                ball.CachedTransform.position = new Vector3(-1f, 0f, 0f);
                game.Run("wait 0.1");
                Assert.True(Vector3.Distance(new Vector3(-64f, 0f, 0f), form.transform.localPosition) < 0.01f);

                // 10 damage leaves 20; the next 20 bring it to 0, and the form closes itself.
                form.ReduceHp(10);
                Assert.Equal(20f, form.HpSlider.value);
                form.ReduceHp(20);
                Assert.Null(GameEntry.UI.GetUIForm(UIType.HPForm));
            }
        }

        [Fact]
        public void BuffStoreItemShowsItsRowAndAsksBeforeBuying()
        {
            using (Game game = Started())
            {
                // The row is built by hand under the UI form root, with the child names and
                // components that BuffStoreItemForm looks for.
                GameObject item = new GameObject("BuffItem", typeof(RectTransform));
                item.transform.SetParent(GameObject.Find("UI/UI Form Instances").transform, false);
                foreach (string part in new[] { "IconImg", "DescriptionText", "BuyBtn", "BuyBtn/BuyPriceText" })
                {
                    // BuyBtn must be created before BuyBtn/BuyPriceText, because a nested part is
                    // parented by finding its first segment.
                    string[] names = part.Split('/');
                    GameObject child = new GameObject(names.Last(), typeof(RectTransform));
                    child.transform.SetParent(names.Length > 1 ? item.transform.Find(names[0]) : item.transform, false);
                    // IconImg gets an Image, BuyBtn a Button, and each of the two texts a Text.
                    child.AddComponent(part == "IconImg" ? typeof(Image) : part == "BuyBtn" ? typeof(Button) : typeof(Text));
                }
                BuffStoreItemForm buff = item.AddComponent<BuffStoreItemForm>();
                // Row 2 of the buff store table fills in the texts with its description and a
                // 300-coin price.
                buff.UpdateItemUI(GameEntry.DataTable.GetDataTable<DRBuffStore>().GetDataRow(2));
                string shown = game.Run("wait 0.1", "show BuffItem");
                Assert.Contains("DescriptionText \"病毒移动速度降低\"", shown);
                Assert.Contains("BuyPriceText \"300金币购买\"", shown);

                int coins = GameEntry.Coin.CoinSum;
                // Buying first asks for confirmation through the choice tip.
                game.Run("click BuffItem/BuyBtn", "wait 0.2");
                Assert.Contains("确定购买？", game.Run("show ChoseTipForm(Clone)"));
                // Accepting closes the tip, and the coin balance stays as it was.
                game.Run("click ChoseTipForm(Clone)/rightBtn", "wait 0.2");
                Assert.Null(GameEntry.UI.GetUIForm(UIType.ChoseTipForm));
                Assert.Equal(coins, GameEntry.Coin.CoinSum);
            }
        }
    }
}
