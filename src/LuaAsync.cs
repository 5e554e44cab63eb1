/*
 * Runs a list of Lua functions one at a time. Each one starts only after Lua signals that it is
 * ready for the next. Create builds an IEAsync from a Lua table, and Start arms it and adds it to
 * the TTLuaMain update list. From then on, each Update pops one task per signal and calls it with
 * the shared callback. isError marks the end, which comes when the queue is empty, tasks or
 * callback is missing, stop is set, or the time limit passes.
 */
using SLua;
using System.Collections.Generic;
using TinyTeam.Debuger;
using UnityEngine;

[CustomLuaClass]
public class LuaAsync
{
    [CustomLuaClass]
    public class IEAsync : TTLuaMain.UpdateLogic
    {
        [DoNotToLua]
        private Queue<LuaFunction> tasks;

        // 回调函数
        public LuaFunction callback;

       
        /// <summary>
        /// Start sets this to true. It is exposed to Lua, so it can be set again between tasks.
        /// Update clears it and runs exactly one task each time it finds it true.
        /// </summary>
        public bool isNext = false;

        /// 任务未完成强制结束   执行或者不执行后续任务
        public bool stop = true;

        // 任务报错 不再执行任务
        public bool isError = false;

        // 任务超时检测功能
        public bool checkTimeout = true;

        // 任务超时强制结束 2分钟
        [DoNotToLua]
        public float beginTime = 0;

        [DoNotToLua]
        public float maxLifeTime = 60*2;
  

        /// <summary>
        /// Only values whose exact type is LuaFunction are queued, in the table's iteration order.
        /// A null table leaves tasks null, so the first Update ends the logic.
        /// </summary>
        public IEAsync(LuaTable task)
        {
           
            if(task!= null)
            {
                tasks = new Queue<LuaFunction>();
                foreach(LuaTable.TablePair pair in task)
                {
                    if (pair.value.GetType() == typeof(LuaFunction))
                    {
                        tasks.Enqueue(pair.value as LuaFunction);
                    }
                }
            }
        }

        public bool isEnd()
        {
            return isError;
        }

        public void Update(float delta)
        {
            // callback must be assigned before the first Update after Start, or the logic ends at
            // once.
            if (tasks == null || callback == null||stop ==true)
            {
                isError = true;
                return;
            }

            // realtimeSinceStartup ignores time scale. With maxLifeTime 120, a logic started at 10
            // s ends on the first Update at or after 130 s.
            if (Time.realtimeSinceStartup - beginTime >= maxLifeTime && checkTimeout)
            {
                TTDebuger.LogWarning("LuaAsync Logic Timeout. Auto Disponsed.");
                isError = true;
                return;
            }

            if (isNext)
            {
                isNext = false;
                if(tasks.Count > 0)
                {
                    tasks.Dequeue().call(callback);
                }
                else
                {
                    isError = true;
                    tasks = null;
                }
            }else
            {
                //等待下一次回调
            }

          
        }


    }

    public static LuaAsync.IEAsync Create(LuaTable task)
    {
        if(TTSingleton<TTLuaMain>.Instance == null)
        {
            return null;
        }
        IEAsync ie = new IEAsync(task);
        return ie;
    }

    public static void Start(LuaAsync.IEAsync ia)
    {
        if (ia != null)
        {
            ia.isNext = true;
            ia.stop = false;
            ia.beginTime = Time.realtimeSinceStartup;
            TTSingleton<TTLuaMain>.Instance.updateList.Add(ia);
        }
    }
}
