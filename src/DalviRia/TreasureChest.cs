/*
 * Treasure chest entity that spins in place until an active fire ball comes within 1.5 times the
 * insert distance. An ordinary fire ball is consumed and only makes the chest jump. A pillSpecial
 * fire ball opens it: a sound and the open animation, an effect after 200 ms, then after a further
 * 700 ms the kept-open pose and coin flights. Coins fly in batches of at most CoinEffectSum from a
 * CD timer callback; once the last batch leaves, the chest closes, plays a vanish effect and hides
 * itself.
 */
using UnityEngine;
using DG.Tweening;

namespace DalviRia
{
    public class TreasureChest : EntityBase
    {
        private const string IsOpen = "IsOpen";
        private const string IsKeepOpen = "IsKeepOpen";
        private const string IsClose = "IsClose";
        private const string IsJump = "IsJump";

        private const string EffectAttachParent = "effect";

        private bool isShoot;
        private bool isStart;
        private Animator animator;
        private TreasureChestData data;
        private float rotateSpeed = 50;

        private int coinFlySum;
        private long coinFlyCd;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            animator = GetComponent<Animator>();
            mat = transform.Find("xiangzi").GetComponent<SkinnedMeshRenderer>().material;
        }

        public override void OnShow(object userData)
        {
            base.OnShow(userData);
            isStart = true;
            data = userData as TreasureChestData;
            JudgePos();
        }

        public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            
            if (!isStart)
            {
                return;
            }

            if (!isShoot)
            {
                // rotateSpeed is degrees per second, since it is scaled by frame time.
                CachedTransform.Rotate(Vector3.up * rotateSpeed * Time.deltaTime);
                // Scans the fire list every frame until the chest opens; isShoot is set before the
                // first await, so later frames stop scanning while the opening sequence waits.
                IsShoot();
            }
        }

        public override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            isShoot = false;
            isStart = false;
            coinFlySum = 0;

            if (GameEntry.CD.GetCDer(coinFlyCd) != null)
            {
                GameEntry.CD.RemoveCDer(coinFlyCd);
            }
        }

        private void JudgePos()
        {
            // Lowers the chest by 0.42 from its shown position and turns it to face 180 degrees
            // about y each time it is shown.
            CachedTransform.localPosition += new Vector3(0, -0.42f, 0);
            CachedTransform.localEulerAngles = new Vector3(0,180,0);
        }
        private async void IsShoot()
        {
            var activeList = GameBulletinBord.FireManager.GetActiveFireList();
            if(activeList == null)
            {
                return;
            }

            for (int i = 0; i < activeList.Count; i++)
            {
                // After a removal by index the method returns or breaks, so it never keeps
                // iterating over the list it just shortened.
                if (Vector3.Distance(activeList[i].CachedTransform.position, CachedTransform.position) <= GameDate.InsertDistance * 1.5f)
                {
                    if (activeList[i].BallDate.BallType != BallType.pillSpecial)
                    {
                        ChangeAni(TreasureAniType.Jump);
                        GameEntry.Entity.HideEntity(activeList[i].Entity);
                        GameBulletinBord.FireManager.RemoveActiveFireList(i);
                        return;
                    }

                    GameEntry.Entity.HideEntity(activeList[i].Entity);
                    GameBulletinBord.FireManager.RemoveActiveFireList(i);
                    isShoot = true;
                    SoundExtension.PlaySound(GameEntry.Sound, SoundId.GetGold);
                    ChangeAni(TreasureAniType.Open);
                    // Turns back over 0.3 s to the 180 degree facing set in JudgePos, undoing the
                    // idle spin.
                    CachedTransform.DOLocalRotate(new Vector3(0, 180, 0), 0.3f);
                    // Both waits use ClassicGame's shared token rather than one owned by this
                    // chest.
                    var cancelToken = ClassicGame.cts.Token;
                    await GameEntry.Timer.WaitAsync(200, cancelToken);
                    GameEntry.Effect.TreasureChestEffect(Id, EffectAttachParent, (tran)=>
                    {
                        tran.localEulerAngles = new Vector3(-90, 0 , 0);
                    });
                    await GameEntry.Timer.WaitAsync(700, cancelToken);

                    ChangeAni(TreasureAniType.KeepOpen);
                    FlyCoin();
                    // Only one pillSpecial ball opens the chest per scan.
                    break;
                }
            }
        }

        /// <summary>
        /// 金币飞出
        /// </summary>
        private void FlyCoin()
        {
            // sum is the number of batches, e.g. 25 coins with CoinEffectSum 10 gives ceil(2.5) =
            // 3, so the timer is created with 100 * 3 + 200 = 500.
            var sum = Mathf.CeilToInt(data.CoinSum * 1f / GameDate.CoinEffectSum);
            coinFlySum = data.CoinSum;
            coinFlyCd = GameEntry.CD.AddCDer(100 * sum + 200, Fly, 100);
        }

        private async void Fly(long leftTime)
        {
            // Calls after the last batch has left do nothing.
            if(coinFlySum <= 0)
            {
                return;
            }

            int getCoin = 0;
            // Each batch is CoinEffectSum or whatever remains, e.g. 25 coins at 10 per batch fly
            // as 10, 10, 5.
            if (coinFlySum >= GameDate.CoinEffectSum)
            {
                getCoin = GameDate.CoinEffectSum;
            }
            else
            {
                getCoin = coinFlySum;
            }
            coinFlySum -= getCoin;

            var endPos = GameEntry.Coin.GetEndPos(CachedTransform.position);
            GameEntry.Effect.CoinCollectEffect(CachedTransform.position, endPos, (obj) =>
            {
                // Coins are credited in the effect callback, each call adding its own captured
                // batch size.
                GameEntry.Coin.AddCoin(getCoin);
                var tempSum = System.Convert.ToInt32(obj);
            }, coinFlySum, true);

            // The chest closes as soon as the last batch is launched, without waiting for its
            // flight to finish.
            if(coinFlySum <= 0)
            {
                ChangeAni(TreasureAniType.Close);
                var cancelToken = ClassicGame.cts.Token;
                await GameEntry.Timer.WaitAsync(200, cancelToken);
                GameEntry.Effect.TreasureChestDisapperEffect(null, CachedTransform.position);
                GameEntry.Entity.HideEntity(Entity);
            }
        }

        private void ChangeAni(TreasureAniType treasureAniType)
        {
            switch (treasureAniType)
            {
                case TreasureAniType.Open:
                    animator.SetBool(IsOpen, true);
                    break;
                case TreasureAniType.KeepOpen:
                     animator.SetBool(IsKeepOpen, true);
                    break;
                case TreasureAniType.Close:
                     animator.SetBool(IsClose, true);
                    break;
                // Jump is a trigger, so it can replay for every ordinary ball, unlike the Open,
                // KeepOpen and Close bools.
                case TreasureAniType.Jump:
                    animator.SetTrigger(IsJump);
                    break;
                default:
                    break;
            }
        }
    }
}
