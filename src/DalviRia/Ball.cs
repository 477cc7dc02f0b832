/*
 * Abstract base for the balls on a track. Each ball keeps a distance, process, along its road;
 * UpdateBall asks GameEntry.Map for the point at that distance and moves the ball there. Balls
 * form a doubly linked chain through Pre and Next. Head and Tail walk that chain,
 * TheSameColorQueue counts matching runs across it, and ReplaceBall splices a new ball in where an
 * old one was. Each time a ball passes a cross distance on its road, its material render queue
 * moves by 150, and IsUnderMask compares against that queue. OnShow and OnHide put the links,
 * flags, cross index and render queue back to their start values.
 */
using GameFramework;
using UnityEngine;
using UnityEngine.Rendering;
using DalviRia;
using System.Collections.Generic;

namespace DalviRia
{
    /// <summary>
    /// Subclasses must supply the three IsCanEliminate overloads, which are tested against an
    /// inserted ball, a fireball and a flag.
    /// </summary>
    public abstract class Ball : EntityBase
    {
        /// <summary>
        /// Set in OnShow from userData with an as cast. If userData is not a BallDate, this is
        /// null, and every later BallDate access throws.
        /// </summary>
        protected          BallDate  date;

        //出生位置
        Vector3                      bornPos;

        //是否到达终点 死亡
        bool                         isArrivePoint = false;
        //是否死亡
        bool                         isDeath = false;

        //渐隐效果
        float                        alphaReduceValue = 0;

        //球目前的下一个全局渲染值索引
        int                          nextCrossIndex = 0;

        //crossTranslucent渲染值
        int                         renderValue = 150; 

        //构造双链表
        public Ball                   Pre { get; private set; }
        public Ball                   Next { get; private set; }

        public bool IsNextDelete = false;
        public Ball BallTowards = null;

        //获取该球的首尾
        public Ball Head
        {
            // Follows Pre links until one is null. The cost grows with the chain length, and the
            // loop never ends if the links form a cycle.
            get { 
            Ball head = this;
            while (true)
            {
                if (head.Pre == null) return head;
                head = head.Pre;                     
            }
            }
        }
        public Ball Tail
        {
            // Follows Next links until one is null, with the same cost as Head and the same risk
            // of never ending on a cycle.
            get { 
            Ball tail = this;
            while (true)
            {
                if (tail.Next == null) return tail;
                tail = tail.Next;                     
            }
            }
        }

        /// <summary>
        /// Sets only this side of the link. The caller must also call SetPre on the other ball, as
        /// ReplaceBall does, or the chain becomes one-way.
        /// </summary>
        public void SetNext(Ball t) {
            Next = t; 
        }
        public void SetPre(Ball t) {
            Pre = t; 
        }
        

        //获取数据
        public BallDate            BallDate
        {
            get {return date;}
        }

        //球的前进长度
        public float               process{ get;set;}
        //是否为死亡状态 默认为false；
        public bool                IsDeath{ 
            get { return isDeath; }
        }
        //获取下个白图线
        public int                 NextCrossIndex{
            get {
                return nextCrossIndex;
            }
        }
        //抽象方法 判断实体球可否消除
        public abstract bool       IsCanEliminate(Ball            insertBall
            );
        public abstract bool       IsCanEliminate(FireBall        fireBall
            );
        public abstract bool       IsCanEliminate(bool            isEliminate
            );
        public override void       OnInit(object                  userData)
        {
            base.OnInit(userData);

            // Runs once at init, so the 0.65 scale is not applied again on later shows.
            CachedTransform.localScale = Vector3.one * 0.65f;
        }

        public override void       OnShow(object
                                          userData)
        {
            base.OnShow(userData);
            date = userData as     BallDate;


            //调整渲染值
            SetRenderQueue(3500);

            // The framework reuses entity instances. The links, flags and cross index must be
            // cleared here, or a reused ball would keep its old neighbours and death state.
            SetNextCrossIndex(0);
            Pre = null;
            Next = null;
            IsNextDelete = false;
            BallTowards = null;
            isDeath = false;

            bornPos = GameEntry.Map.GetBornPos(this.BallDate.RoadIndex);

            // Puts the shader back into the mode where _AlphaFlag is 1, undoing any translucency
            // left by TranslucentShader.
            CloseAlpha();
        }

        

       

        public void CloseAlpha() {
            // Returns without doing anything while mat is null.
            if (mat == null)
            {
                return;
            }
            mat.SetInt("_AlphaFlag",1);
            mat.SetFloat("_AlphaValue",1);
        }

        public override void       OnUpdate(float
        elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(
            elapseSeconds, realElapseSeconds);
        }

        public override void       OnHide(bool
            isShutdown, object
            userData)
        {
            base.OnHide(isShutdown,
                userData);

            // Resets the queue, cross index and distance so the next show starts at the road's
            // start with queue 3500.
            SetRenderQueue(3500);

            SetNextCrossIndex(0);
            process = 0;
            alphaReduceValue = 0;
        }

        //更新球的路程和位置
        public virtual void              UpdateBall()
        {
            // Once process reaches the road length, the position is no longer updated, so the ball
            // stays at the last point it was placed.
            if(process >= GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex))
            {
                return;
            }
            //更新球
            transform.position = GameEntry.Map.GetCurrLevelPoint(process, this.BallDate.RoadIndex);
            
        }


        //获取移动的方向
        private Vector3 GetMoveDir(Vector3 from , Vector3 to){
            return (from - to).normalized;
        }

        //作用：寻找双链表中，与该球相同颜色的球的长度，out参数为同色队列的首尾
        public int TheSameColorQueue(out Ball _pre, out Ball _next){
            // j starts at 1 to count this ball. The count then walks backward through Pre, then
            // forward through Next, and each walk stops at the first neighbour that does not
            // match. Each step compares neighbours to each other, not to this ball, so a
            // double-colour ball can join two colours. Take R, R, [R/B], B, G and start at the
            // second R. The backward walk gives j=2. The forward walk gives j=3 at [R/B], since it
            // holds R, and j=4 at B, since [R/B] holds B. It stops at G. The result is 4, with
            // _pre the first R and _next the B.
            int j = 1;

            _pre = this;
            _next = this;

            Ball t = this;        
            while(t != null && t.Pre != null){
                if(t.Pre.BallDate.BallColor == t.BallDate.BallColor || DoubleColor(t.BallDate,t.Pre.BallDate) || DoubleColor(t.Pre.BallDate,t.BallDate))
                {
                    
                    _pre = t.Pre;
                    j++;
                    t = t.Pre;
                }
                else{break;}
            }

            t = this;        
            while(t != null && t.Next!= null){
                
                if(t.Next.BallDate.BallColor == t.BallDate.BallColor  || DoubleColor(t.BallDate,t.Next.BallDate) || DoubleColor(t.Next.BallDate,t.BallDate))
                {
                    
                    _next = t.Next;
                    j++;
                    t = t.Next;
                }
                else{break;}
            }

            return j;
        }




        //作用：判断非同色元素是否为两种颜色
        private bool DoubleColor(BallDate ball , BallDate judgedBall)
        {
            // When the type is pillDoubleColor, DoubleColor must already have been filled by
            // SetDoubleColor, or indexing it throws. Other types always return false.
            if (ball.BallType == BallType.pillDoubleColor)
            {
                for (int i = 0; i < 2; i++)
                {
                    if (ball.DoubleColor[i] == judgedBall.BallColor)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        
        //是否离开出口位置
        public bool IsNotHoleExit(){
            // With MinDistance at 0.8, this becomes true at a distance of 0.8, IsBreakChain above
            // 1.6 and IsArriveEnd at the road length minus 0.8.
            return process >= GameDate.MinDistance;
        }
        public bool IsBreakChain(){
            return process > 2 * GameDate.MinDistance;
        }               
        //是否到达失败点
        public bool IsArriveFailurePoint(){
            return process >= GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex);
        }
        //是否到达终点两侧位置
        public bool IsArriveEnd(){
            return process >= GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex)  -  GameDate.MinDistance;
        }
        //到达白图线的位置
        public bool IsArriveCross()
        {
            // Moves at most one cross per call. Going backward is checked first: if process drops
            // below the previous cross, the index goes down and the queue drops by 150. Otherwise,
            // if a cross is still ahead and has been reached, the index goes up and the queue
            // rises by 150. Take crosses at 10 and 20 with a start queue of 3500. At process 12,
            // the index goes 0→1 and the queue goes to 3650. Back at 9, they return to 0 and 3500.
            if(nextCrossIndex > 0 &&  process  < GameEntry.Map.GetCrossDis(nextCrossIndex - 1 , this.BallDate.RoadIndex))
            {
                nextCrossIndex--;
                if(nextCrossIndex < 0 )
                {
                    SetNextCrossIndex(0);
                  
                }
                SetRenderQueue(mat.renderQueue -  renderValue);
                return true;
            }
            if(nextCrossIndex >= GameEntry.Map.GetRoadCrossNum(this.BallDate.RoadIndex) )
            {
                return false;
            }
            if(process  >= GameEntry.Map.GetCrossDis(nextCrossIndex , this.BallDate.RoadIndex))
            {
                nextCrossIndex++;
                SetRenderQueue(mat.renderQueue + renderValue);
                 return true;
            }

            return false;
        }
        /// <summary>
        /// Unlike CloseAlpha, this does not check mat for null.
        /// </summary>
        public virtual void             SetRenderQueue(int value){
            mat.renderQueue = value;
        }
        public void SetNextCrossIndex(int value)
        {
            nextCrossIndex = value;
        }
        public int GetRenderQueue()
        {
            return mat.renderQueue;
        }



        //改变状态 眨眼、对话、死亡等
        public virtual void             ChangeAnimationState(JsAnimaState animaState , AnimaStatus status)
        {   if (animaState == JsAnimaState.Death)
            {
                isDeath = true;
            }
        }
        public virtual void             ResetAnimationState()
        {
            
        }
        protected void UpdateHideShader(Material material)
        {

        }
        protected void TranslucentShader(Material material , float value)
        {
            // The null check is on mat, but the writes go to the material that was passed in.
            if(mat == null)
            { return; }
            material.SetInt("_AlphaFlag" , -1);
            material.SetFloat("_AlphaReduceValue" , value);
    }


        /// <summary>
        /// 是否在隐形器下
        /// </summary>
        /// <returns></returns>
        public     bool                IsUnderMask()
        {
            // For mask i, a ball counts only if it is within MaskRadius and its render queue is
            // below 3600 + i×200. At mask 1 the limit is 3800, so a ball at 3650 counts and a ball
            // at 3800 does not. The first match returns true, and a null list returns false.
            List<Vector3> list = GameEntry.Map.GetCurrMaskPosList();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if(Vector3.Distance(CachedTransform.position , list[i]) <= GameDate.MaskRadius)
                    {   
                        if(mat.renderQueue < 3600  + i*200)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
            
        }

        //是否抵达减速区
        public     bool                IsArriveReduceArea(){
            // ReduceArea acts as a fraction of the road length. A value of 0.7 on a road of length
            // 100 makes this true from process 70.
            return process >= LevelDate.ReduceArea * GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex);
        }
        //是否抵达危险区 p=1 则死亡
        public     bool                IsArriveDangerArea(){
            return process >= LevelDate.DangerArea * GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex);
        }
        //获取过度比例
        public     float               ProcessRatio(){
            // For example, a process of 25 on a road of length 100 gives 0.25. A road length of 0
            // gives an infinite or NaN result.
            return process / GameEntry.Map.GetCurrLevelLength(this.BallDate.RoadIndex);
        }

        //替换球
        public void ReplaceBall(Ball oldBall) {
            // Takes over the old ball's distance, position, neighbours, cross index and render
            // queue, and relinks both neighbours to point at this ball. The old ball's own Pre and
            // Next are left pointing at those neighbours.
            process = oldBall.process;
            CachedTransform.position = oldBall.CachedTransform.position;

            Ball _pre = oldBall.Pre;
            Ball _next = oldBall.Next;

            SetPre(_pre);
            if(_pre != null)
            {
                _pre.SetNext(this);
            } 
            SetNext(_next);
            if(_next != null)
            {
                _next.SetPre(this);
            }
            


            nextCrossIndex = oldBall.NextCrossIndex;
            SetRenderQueue(oldBall.GetRenderQueue());
        }
        
    };
}
