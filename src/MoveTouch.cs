/*
 * Static helpers read Input touches and turn a single-finger swipe into one of four directions.
 * judueFinger keeps the start position and latest direction in shared static fields, so it tracks
 * one finger at a time. Calling it, or the move checks, with fewer touches than they read makes
 * Input.GetTouch throw, so callers check singleTouch or multipointTouch first.
 */
using UnityEngine;
using calvadorGame;

public class MoveTouch
{
    //监听手指的XY轴移动值设置
    public static bool startPosFlag = true;//记录手指起始位置
    public static Vector2 startFingerPos;//手指起始位置
    public static Vector2 nowFingerPos;//当前手指位置
    public static float xMoveDistance;//手指X方向移动的距离
    public static float yMoveDistance;//手指Y方向移动的距离
    //移动方向设置的使用
    public static Vector3 direction;//记录手指移动方向


    /*手指在屏幕上触摸的数量*/
    public static bool singleTouch()
    {
        //单指操作
        if (Input.touchCount == 1)
        {
            return true;
        }
        return false;
    }
    //单指触摸移动
    public static bool moveSingleTouch()
    {
        //单指操作过程中的手指阶段
        if (Input.GetTouch(0).phase == TouchPhase.Moved)
        {
            return true;
        }
        return false;
    }


    /*多点触摸：多个手指触碰屏幕*/
    public static bool multipointTouch()
    {
        //多指操作
        if (Input.touchCount > 1)
        {
            return true;
        }
        return false;
    }
    //多点触摸的移动
    public static bool moveMultiTouch()
    {
        //多指操作过程中的手指阶段
        if (Input.GetTouch(0).phase == TouchPhase.Moved || Input.GetTouch(1).phase == TouchPhase.Moved)
        {
            return true;
        }
        return false;
    }

    /*主操作：参数要移动命令的协同程序*/
    public static void judueFinger(CallFn<Vector3> drag)
    {
        // The start is taken only on Began while startPosFlag is set, and Ended sets the flag
        // again, so the delta is measured from where the current touch began.
        if (Input.GetTouch(0).phase == TouchPhase.Began && startPosFlag)
        {
            startFingerPos = Input.GetTouch(0).position;
            startPosFlag = false;
        }
        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            startPosFlag = true;
        }
        //手指移动过程中获得的X Y信息
        nowFingerPos = Input.GetTouch(0).position;
        xMoveDistance = Mathf.Abs(nowFingerPos.x - startFingerPos.x);
        yMoveDistance = Mathf.Abs(nowFingerPos.y - startFingerPos.y);
        // The larger absolute delta picks the axis; ties and zero movement fall to the vertical
        // test, which gives down unless y grew. For example, start (100,100) and now (160,130): 60
        // > 30 and x grew, so right.
        if (xMoveDistance > yMoveDistance)
        {
            if ((nowFingerPos.x - startFingerPos.x) > 0)
            {
                direction = Vector3.right;

            }
            else
            {
                direction = Vector3.left;

            }
        }
        else if ((nowFingerPos.y - startFingerPos.y) > 0)
        {
            direction = Vector3.up;

        }
        else
        {
            direction = Vector3.down;

        }
        // drag runs only while startPosFlag is set, which after a touch has begun means the frame
        // it ended, so one swipe gives one callback.
        if (startPosFlag && drag != null)//将方向传给移动命令的协同程序类（外部设置）
        {
            drag(direction);
            drag = null;//释放委托，已回调
        }
        DebugTool.LogPurple("方向：" + direction);
    }

}
