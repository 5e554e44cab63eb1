/*
 * Keeps a pooled cell's data index and passes each new index to Lua.
 */
using UnityEngine;
using SLua;
public class TTGridItem : MonoBehaviour {
    public int dataIndex;
    public LuaFunction callBack;
    public void Refresh(int index){
        dataIndex = index;
        if(callBack!=null) callBack.call(index);
    }
}
