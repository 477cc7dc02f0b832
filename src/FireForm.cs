/*
 * Firing screen form. Pointer down and up on the background button prepare and release a shot
 * through the fire manager. The F key turns on automatic fire and N turns it off. Both paths fire
 * only after StartGame has set isStart, and closing the form clears it. OpenSetting places the
 * form off-screen in the configured direction and hands its movement to the Move component.
 */
using UnityEngine;
using DalviRia;
using UnityEngine.EventSystems;

public class FireForm : UGuiForm
{
    private FireFormDate date;
    private Move moveComponent;
    public GameObject btn_bg;
    public Transform arrow;
    public RectTransform firePos;

    public System.Collections.Generic.List<GameObject> light;
    private bool isStart;
    private bool isFireAuto;

    public override void OnInit(object userData)
    {
        base.OnInit(userData);
        // Move is looked up once here, so OpenSetting depends on OnInit having run.
        this.moveComponent = GetComponent<Move>();
    }

    public override void OnOpen(object userData)
    {
        base.OnOpen(userData);
        // Registration happens on every open, and onDown and onUp are assigned rather than added,
        // so reopening replaces the handlers instead of stacking them.
        RegisterButton();
        RegisterEvent();
    }

    public override void OnUpdate(float elapseSeconds, float realElapseSeconds)
    {
        base.OnUpdate(elapseSeconds, realElapseSeconds);
        if (Input.GetKeyDown(KeyCode.F))
        {
            isFireAuto = true;
        }

        if (Input.GetKeyDown(KeyCode.N))
        {
            isFireAuto = false;
        }

        // Fires every tenth rendered frame, so the rate follows the frame rate: at 60 fps that is
        // 6 shots per second.
        if (isFireAuto && Time.frameCount % 10 == 0)
        {
            // Passes nulls because Fire ignores its pointer arguments.
            Fire(null, null);
        }
    }

    public override void OnClose(bool isShutdown, object userData)
    {
        base.OnClose(isShutdown, userData);
        UnRegisterButton();
        UnRegisterEvent();
        EndGame();
        // Reset on close, so a reopened form stays inert until StartGame is called again.
        this.isStart = false;
    }

    void RegisterButton()
    {
        EventTriggerListener.Get(btn_bg).onDown = ReadyFire;
        EventTriggerListener.Get(btn_bg).onUp = Fire;
    }

    void UnRegisterButton()
    {

    }
    void RegisterEvent()
    {

    }

    void UnRegisterEvent()
    {

    }



    /// <summary>
    /// 移动箭支出现
    /// </summary>
    void OpenSetting()
    {
        // The form starts one full map height or width away in the chosen direction, and Move then
        // carries it over AllTime. For example, Top with a map height of 1920 starts it at y =
        // 1920.
        if (this.date.IsOpenMove)
        {
            this.moveComponent.Dir = this.date.MoveDir;
            this.moveComponent.AllTime = this.date.MoveTime;
            switch (this.date.MoveDir)
            {

                case MoveDir.Top:
                    this.transform.localPosition = new Vector3(0, GameEntry.Map.Rect.height, 0);
                    break;
                case MoveDir.Down:
                    this.transform.localPosition = new Vector3(0, -GameEntry.Map.Rect.height, 0);
                    break;
                case MoveDir.Left:
                    this.transform.localPosition = new Vector3(-GameEntry.Map.Rect.width, 0);
                    break;
                case MoveDir.Right:
                    this.transform.localPosition = new Vector3(GameEntry.Map.Rect.width, 0);
                    break;
            }

            moveComponent.enabled = true;
        }
    }

    public void StartGame()
    {
        this.isStart = true;
    }

    public void EndGame()
    {

    }
    public void ReadyFire(GameObject game, PointerEventData eventData)
    {
        // Both pointer handlers do nothing until StartGame runs, which keeps presses before the
        // round begins from firing.
        if (!this.isStart)
            return;
        GameBulletinBord.FireManager.ReadyFire(0);
    }
    public void Fire(GameObject game, PointerEventData eventData)
    {
        if (!this.isStart)
            return;

        GameBulletinBord.FireManager.Fire();

    }
}
