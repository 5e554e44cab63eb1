/*
 * Draws a button that writes to TestObj's position, which throws a null reference exception when
 * TestObj is unassigned.
 */
using UnityEngine;

//用于测试异常的脚本
public class TestExceptionHandler : MonoBehaviour
{
    //待提取的游戏物体
    public GameObject TestObj;

    void OnGUI()
    {
        //可以在界面上弹出一个按钮，按下则将物体移动
        if (GUILayout.Button("点我就会抛出一个异常"))
        {
            //空引用异常，是经常发生且很难被察觉的错误
            TestObj.transform.position = Vector3.one;
        }
    }
}
