/*
 * Spawns visual effects and floating words as entities through GameEntry.Entity. Each effect gets
 * a fresh serial id and an EffectData or TailEffectData carrying its parent, position, path and
 * completion callback. Most methods fire and forget: FirePillEffect hands back an action that
 * hides its entity, and ChangePillEffect returns the serial id. Fever flights depend on
 * SetFeverPosList having run first, because GetFeverEndPos indexes the stored positions. Several
 * effects convert between world and screen space so that a 3D effect lands on a UI target.
 */
using System.Collections.Generic;
using PathCreation;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Random = UnityEngine.Random;

namespace DalviRia
{
    /// <summary>
    /// 特效控制组件
    /// </summary>
    public class EffectComponent : GameFrameworkComponent
    {
        public Camera UICam;
        public Camera ModerCam;
        /// <summary>
        /// A snapshot of the fever targets' world positions, taken when SetFeverPosList runs.
        /// GetFeverEndPos reads index FeverSum % 5, so the list needs an entry for every index from
        /// 0 to 4 that this can produce.
        /// </summary>
        List<Vector3> feverPosList;

        public void Start()
        {
        }

        public void Update()
        {
        }

        public void SetFeverPosList(List<GameObject> feverObjects)
        {
            if (feverPosList == null)
            {
                feverPosList = new List<Vector3>();
            }

            // Clears before refilling, so each call replaces the previous positions instead of
            // appending to them.
            feverPosList.Clear();
            for (int i = 0; i < feverObjects.Count; i++)
            {
                feverPosList.Add(feverObjects[i].transform.position);
            }
        }

        /// <summary>
        /// 小球死亡放技能特效,点击特效
        /// </summary>
        /// <param name="parentId">父物体id</param>
        /// <param name="index">消除数量</param>
        public void VirusDeath(int parentId, int index)
        {
            // Clamps index to the range 1 to 3, so the asset is virus_death1, virus_death2 or
            // virus_death3. For example, 5 becomes virus_death3 and 0 becomes virus_death1.
            if (index >= 3)
            {
                index = 3;
            }

            if (index < 1)
            {
                index = 1;
            }

            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId, string.Empty, 1, null);
            // Shown in the FrequentEffect entity group, unlike most one-off effects in this class,
            // which use the effect group.
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest(string.Format("virus_death{0}", index)),
                "FrequentEffect", effect);
        }
        
        /// <summary>
        /// 小球列表死亡特效
        /// </summary>
        /// <param name="balls"></param>
        public void VirusListDeath(List<Ball> balls,int index)
        {
            // Becomes true if any ball in the list is a Virus. A list with no Virus still gets a
            // death effect per ball, but no sound and no word.
            bool isScore = false;
            for (int i = 0; i < balls.Count; i++)
            {
                // Passes index unclamped. VirusDeath clamps only its own copy, so the branches
                // below still see the caller's value. For example, 4 spawns virus_death3 effects
                // but shows Perfect.
                VirusDeath(balls[i].Id,index);
                if (balls[i] is Virus)
                {
                    isScore = true;
                }
            }

            if (isScore && balls.Count>0)
            {
                // Index 1 plays only a sound, and index 0 or below plays neither a sound nor a
                // word.
                if (index == 1)
                {
                    GameEntry.Sound.PlaySound(SoundId.VirusDeath1);
                }
                else if (index == 2)
                {
                    // The word floats up from the last ball in the list.
                    FloatWord(balls[balls.Count - 1].transform.position,"Good",2,3,FloatWordType.Good);
                    GameEntry.Sound.PlaySound(SoundId.VirusDeath2);
                }
                else if (index == 3)
                {
                    FloatWord(balls[balls.Count - 1].transform.position,"Great",2,4,FloatWordType.Great);
                    GameEntry.Sound.PlaySound(SoundId.VirusDeath3);
                }
                else if (index > 3)
                {
                    FloatWord(balls[balls.Count - 1].transform.position,"Perfect",2.5f,4,FloatWordType.Perfect);
                    GameEntry.Sound.PlaySound(SoundId.VirusDeath3);
                }
            }
        }
        
        /// <summary>
        /// 游戏结束点击消除的小球死亡特效
        /// </summary>
        /// <param name="balls"></param>
        /// <param name="index"></param>
        public void VirusDeathAfterEnd(List<Ball> balls, int index = 1)
        {
            // Unlike VirusListDeath, this plays no sound or word, and index defaults to 1.
            for (int i = 0; i < balls.Count; i++)
            {
                VirusDeath(balls[i].Id,index);
            }
        }

        /// <summary>
        /// 注射器攻击特效
        /// </summary>
        /// <param name="parentId"></param>
        public void FirePillEffect(int parentId,ref System.Action action)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId, "fireEffect", 0, null);
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("pill_fire"), "effect", effect);

            // Overwrites the caller's action with a closure that hides this effect's entity. The
            // effect stays on screen until the caller invokes that closure.
            action = () => { GameEntry.Entity.HideEntity(serialId); };
        }

        /// <summary>
        /// 辽阔之路的开始特效
        /// </summary>
        public void StartEffect(System.Action<int> action, int roadIndex)
        {
            // The callback and roadIndex travel inside the TailEffectData. The game classes call
            // this once per road and pass their start callback only for the last road.
            int serialId = GameEntry.Entity.GenerateSerialId();
            TailEffectData effect = new TailEffectData(serialId, 0, 30, 0.8f, action, roadIndex);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),
                AssetUtility.GetEffectAssest("tailEffect_start"), "effect", effect);
            GameEntry.Sound.PlaySound(SoundId.EffectBorn);
        }

        /// <summary>
        /// 辽阔之路的削减过期
        /// </summary>
        public void ReduceEffect(float process, System.Action<int> action, int roadIndex)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            // Same as StartEffect, except it starts from the caller's process value, uses 10 in
            // place of 30, uses a different asset, and plays no sound.
            TailEffectData effect = new TailEffectData(serialId, process, 10, 0.8f, action, roadIndex);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),
                AssetUtility.GetEffectAssest("tailEffect_reduce"), "effect", effect);
        }

        /// <summary>
        /// 辽阔之路的胜利特效
        /// </summary>
        public void VictoryEffect(float process, float speed, System.Action<int> action, int roadIndex)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            TailEffectData effect = new TailEffectData(serialId, process, speed, 0.8f, action, roadIndex);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),
                AssetUtility.GetEffectAssest("tailEffect_victory"), "effect", effect);
        }

        /// <summary>
        /// 病毒在end点死亡的烟雾特效
        /// </summary>
        public void VirusSmokeEffect(int parentId,BallColor ballColor)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId, "js/deathEffect", 0, null);
            // The asset name comes from the BallColor enum name, so each colour needs its own
            // smoke_ asset.
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("smoke_"+ballColor.ToString()), "effect", effect);
        }
        
        /// <summary>
        /// BOSS released
        /// </summary>
        public void VirusBossEffect(int parentId,int level,System.Action<Transform> action)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId,"js/deathEffect",action);
            // The asset is chosen by level; for example, level 2 loads bossEffect_2.
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),AssetUtility.GetEffectAssest(string.Format("bossEffect_{0}",level)), "effect", effect);
        }
        
        /// <summary>
        /// BOSS攻击特效
        /// </summary>
        public void VirusBossAttackEffect(Vector3 startPos,int bigLevel,System.Action action,TailEffectDir tailEffectDir)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            // Throws before any entity is shown when FireManager is missing or has no current
            // battery.
            if (GameBulletinBord.FireManager?.CurrBattery == null)
            {
                throw new System.Exception("还没产生炮台，有问题，请检查！");
            }
            
            Vector3 endPos = GameBulletinBord.FireManager.CurrBattery.CachedTransform.position;
            
            // Y is zeroed on both points, so the direction stays on the horizontal plane whatever
            // the height difference. If both points share x and z, normalized gives the zero
            // vector.
            Vector3 p0 = new Vector3(endPos.x, 0, endPos.z);
            Vector3 p1 = new Vector3(startPos.x, 0, startPos.z);
            Vector3 dir = (p0 - p1).normalized;
            TailEffectData effect = new TailEffectData(serialId,startPos,endPos,dir,5,0,action,tailEffectDir);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),AssetUtility.GetEffectAssest(string.Format("bossAttackEffect_{0}",bigLevel)), "effect", effect);
        }

        /// <summary>
        /// 子弹吸收特效
        /// </summary>
        /// <param name="parentId"></param>
        /// <param name="parentName"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        public int ChangePillEffect(int parentId,string parentName,float time)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId, parentName, time,null);
            GameEntry.Entity.ShowEntity(serialId, typeof(AccumulateEffect),
                AssetUtility.GetEffectAssest("pill_whirlpool"), "effect", effect);
            // Returns the serial id so the caller can later hide or find this accumulate effect.
            return serialId;
        }

        /// <summary>
        /// 屏幕飘字
        /// </summary>
        /// <param name="pos">屏幕位置</param>
        /// <param name="word">内容</param>
        /// <param name="height">物体起始位置</param>
        /// <param name="time">存活时长</param>
        /// <param name="floatWordType">效果类别</param>
        public void FloatWord(Vector3 pos, string word, float height, float time, FloatWordType floatWordType)
        {
            // pos is a world point projected to screen space with the model camera. UICam is
            // handed to the form alongside it.
            FloatWordFormData floatWordData = new FloatWordFormData((Vector2) ModerCam.WorldToScreenPoint(pos), word, UICam,
                height, time,floatWordType);
            GameEntry.UI.OpenUIForm(UIType.FloatWordForm, floatWordData);
        }

        /// <summary>
        /// 飘字1（沿在路径上飘）
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="NearEndBallProcess">n</param>
        /// <param name="word">内容</param>
        public async void PathFloatWord(VertexPath path, float NearEndBallProcess, string word)
        {
            // Walks the path from the given distance toward its end, in steps of
            // GameDate.MinDistance, with one Score word per step after a 20 ms wait. For example,
            // start 2, length 5 and step 1 give words at 2, 3 and 4.
            float distance = NearEndBallProcess;
            while (distance < path.length)
            {
                await GameEntry.Timer.WaitAsync(20, ClassicGame.cts.Token);
                this.FloatWord(path.GetPointAtDistance(distance, EndOfPathInstruction.Stop), word, 0.5f, 1, FloatWordType.Score);
                distance = distance + GameDate.MinDistance;
            }
        }

        /// <summary>
        /// 金币销毁动画
        /// </summary>
        public void CoinDeathEffect(Vector3 pos, System.Action action)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            // The effect is placed at pos through Position, not under a parent entity.
            EffectData effect = new EffectData(serialId, 0, string.Empty, 1, action) {Position = pos};
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("coin_death"), "effect", effect);
        }
        
        /// <summary>
        /// 宝箱特效
        /// </summary>
        public void TreasureChestEffect(int parentId,string parentName, System.Action<Transform> action)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId,parentName, action);
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("treasureChest"), "effect", effect);
        }
        
        /// <summary>
        /// 宝箱消失特效
        /// </summary>
        public void TreasureChestDisapperEffect( System.Action action,Vector3 pos)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            // Placed at pos through Position, like CoinDeathEffect.
            EffectData effect = new EffectData(serialId, 0.5f, action){Position = pos};
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("treasureChestDisappear"), "effect", effect);
        }

        /// <summary>
        /// 金币收集特效
        /// </summary>
        /// <param name="startPos">世界起始坐标</param>
        /// <param name="endPos">世界终止坐标</param>
        /// <param name="action">回调</param>
        /// <param name="obj">参数</param>
        /// <param name="isRandom">随机数量</param>
        public void CoinCollectEffect(Vector3 startPos, Vector3 endPos,
            System.Action<object> action, object obj,bool isRandom = false)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            // The start is jittered by up to 0.3 on x and z and raised by 0.2, so repeated
            // collections from one spot do not overlap exactly. dir is measured from this jittered
            // point.
            Vector3 p0 = startPos + new Vector3(Random.Range(-0.3f, 0.3f), 0.2f, Random.Range(-0.3f, 0.3f));
            Vector3 p1 = endPos;
            Vector3 dir = (p1 - p0).normalized;
            
            // Only this trail carries the callback and its argument; the extra coins below get
            // none.
            TailEffectData effect = new TailEffectData(serialId, p0,p1, dir,10,0.2f,
                action,obj);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),
                AssetUtility.GetEffectAssest("tailEffect_coin"), "FrequentEffect", effect);

            long count = 0;
            if (isRandom)
            {
                // Random.Range with int arguments excludes its maximum, so isRandom yields 3 or 4
                // extra coins; otherwise exactly 1 is spawned.
                count = Random.Range(3, 5);
            }
            else
            {
                count = 1;
            }
            
            for (int i = 0; i < count; i++)
            {
             
                int id = GameEntry.Entity.GenerateSerialId();
                // Casting null to System.Action selects the constructor overload that takes an
                // Action. Every coin shares p0, p1 and dir with the trail.
                TailEffectData coin = new TailEffectData(id, p0,p1,dir, 10, 0,(System.Action)null,TailEffectDir.Green)
                {
                    Position = Vector3.zero
                };
                // Loads the coin model through GetEntityAsset, not an effect asset.
                GameEntry.Entity.ShowEntity(id, typeof(TailEffect), AssetUtility.GetEntityAsset("coin"),
                    "FrequentEffect", coin);
            }


            // The sound plays once per call, not once per coin.
            GameEntry.Sound.PlaySound(SoundId.GoldEffect);
        }

        /// <summary>
        /// 怪物变身时的光效
        /// </summary>
        /// <param name="parentId"></param>
        public void ChangeFeverEffect(int parentId)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            EffectData effect = new EffectData(serialId, parentId, "js/deathEffect", 0, null);
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("virus_change"), "effect", effect);
        }

        /// <summary>
        /// 狂热特效
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="index"></param>
        public void EliminateFever(Vector3 pos, int index)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();

            // The end point comes from the stored fever list, so SetFeverPosList must have filled
            // it first.
            Vector3 endPos = GetFeverEndPos(pos);
            Vector3 dir = (endPos - pos).normalized;

            // Chains two effects. When the fly effect finishes, the fever trail starts toward the
            // fever slot, and only when that trail finishes are the Fever event and sound sent.
            EffectData effect = new EffectData(serialId, 0.3f,
                () => { GetFeverEffect(pos,endPos,dir, () =>
                {
                    GameEntry.SimpleEvent.SendMsg(UiEvent.Fever);
                    GameEntry.Sound.PlaySound(SoundId.GetFever);
                }); }) {Position = pos};
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest(string.Format("fly_{0}", index + 1)), "effect", effect);
        }
        
        /// <summary>
        /// 消除破碎病毒的特效
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="name"></param>
        public void EliminateBreakVirus(Vector3 pos, string name)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();

            // Casting null to System.Action selects the Action overload, so no callback is
            // attached.
            EffectData effect = new EffectData(serialId, 0f, (System.Action)null) {Position = pos};
            GameEntry.Entity.ShowEntity(serialId, typeof(Effect),
                AssetUtility.GetEffectAssest("fly_" + name), "effect", effect);
        }

        private void GetFeverEffect(Vector3 startPos,Vector3 endPos,Vector3 dir, System.Action action)
        {
            int serialId = GameEntry.Entity.GenerateSerialId();
            TailEffectData effect = new TailEffectData(serialId, startPos, endPos, dir, 10, 0.2f,
                action);
            GameEntry.Entity.ShowEntity(serialId, typeof(TailEffect),
                AssetUtility.GetEffectAssest("tailEffect_fever"), "effect", effect);
            GameEntry.Sound.PlaySound(SoundId.GoldEffect);
        }

        private Vector3 GetFeverEndPos(Vector3 startPos)
        {
            // Cycles through five slots by FeverSum; for example, FeverSum 7 targets slot 2.
            int i = GameDate.FeverSum % 5;
            // The slot is projected with Camera.main, then mapped back to world space with the
            // model camera at startPos's depth, the same way as CoinComponent.GetEndPos.
            Vector3 screenPos = Camera.main.WorldToScreenPoint(feverPosList[i]);
            Vector3 renderPos = GameEntry.Map.ModelCamera.WorldToScreenPoint(startPos);
            Vector3 endScreenPos = new Vector3(screenPos.x, screenPos.y, renderPos.z);
            return GameEntry.Map.ModelCamera.ScreenToWorldPoint(endScreenPos);
        }
    }
}
