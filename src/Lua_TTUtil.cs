/*
 * Lets Lua scripts, through SLua, call TTUtil's static methods, read and assign its static fields,
 * and create TTUtil instances. Each entry point reads its arguments from the Lua stack at l and
 * calls the matching TTUtil member. It then pushes true as a success flag, followed by any result,
 * and returns how many values it pushed. reg builds the Lua-side TTUtil table in a fixed order:
 * first the static functions, then the static fields as getter/setter pairs, and last the
 * metatable holding the constructor. The fields live on TTUtil itself, so a value assigned from
 * Lua is the same value C# code sees. Every entry point catches exceptions and passes them to
 * error, so a failure comes back to Lua as an error result rather than escaping the native
 * callback.
 */
using System;
using System.Collections.Generic;
using SLua;
    /// <summary>
    /// Preserve keeps Unity's code stripping from removing this class and its members, because
    /// nothing in C# calls them directly: they are reached only through the delegates handed to Lua
    /// in reg.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public class Lua_TTUtil : LuaObject {

        /// <summary>
        /// MonoPInvokeCallback lets an ahead-of-time compiled build pass this static method to
        /// native Lua as a function pointer. Every other entry point in this class carries the same
        /// pair of attributes for the same reason.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int constructor(IntPtr l) {
            try {
                TTUtil o;
                o = new TTUtil();
                // The leading true is the success flag that every entry point here pushes first.
                // The return count always includes it, which is why the void wrappers return 1
                // rather than 0.
                pushValue(l, true);
                pushValue(l, o);
                return 2;
            }
            catch (Exception e) {
                // Catching here stops a managed exception from unwinding into native Lua code.
                // error turns the exception into the failure result that the Lua caller sees.
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetLayer_s(IntPtr l) {
            try {
                UnityEngine.Transform a1;
                // If the value at this index cannot be converted to a Transform, checkType throws.
                // The catch below then reports the failure, and TTUtil.SetLayer is never called.
                checkType<UnityEngine.Transform>(l, 1,out a1);
                System.Int32 a2;
                checkType(l, 2, out a2);
                TTUtil.SetLayer(a1, a2);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int CheckBox_s(IntPtr l) {
            try {
                UnityEngine.Vector2 a1;
                checkType(l, 1, out a1);
                UnityEngine.Vector2 a2;
                checkType(l, 2, out a2);
                System.Single a3;
                // A Lua number arrives as a double and is narrowed to Single here. Any precision
                // beyond float is lost before TTUtil.CheckBox sees the value.
                checkType(l, 3, out a3);
                System.Int32 a4;
                checkType(l, 4, out a4);
                System.Int32 ret=TTUtil.CheckBox(a1, a2, a3, a4);
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int ToTime_s(IntPtr l) {
            try {
                System.Single a1;
                checkType(l, 1, out a1);
                System.String ret=TTUtil.ToTime(a1);
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int ScreenToLocal_s(IntPtr l) {
            try {
                UnityEngine.Transform a1;
                checkType<UnityEngine.Transform>(l, 1,out a1);
                UnityEngine.Vector2 a2;
                checkType(l, 2, out a2);
                UnityEngine.Camera a3;
                // The Camera is read with the generic checkType used for object arguments, as is
                // the Transform at index 1. A value of the wrong type throws and is reported
                // through error.
                checkType<UnityEngine.Camera>(l, 3,out a3);
                UnityEngine.Vector2 ret=TTUtil.ScreenToLocal(a1, a2, a3);
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int GetApplicationPlatform_s(IntPtr l) {
            try {
                System.String ret=TTUtil.GetApplicationPlatform();
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int GetUserID_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                // The statement discards any value the call might produce. To return something to
                // Lua, the result would have to be captured and pushed, and the return count
                // raised to 2.
                TTUtil.GetUserID(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int GetUserName_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.GetUserName(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetBookChallengeInfo_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.SetBookChallengeInfo(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetbookReadInfo_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.SetbookReadInfo(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int AddToErrorIgnoreList_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.AddToErrorIgnoreList(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetErrorUploadPath_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.SetErrorUploadPath(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int GetValueByName_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                System.Object ret=TTUtil.GetValueByName(a1);
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int GetLocalValueByName_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                System.Object ret=TTUtil.GetLocalValueByName(a1);
                pushValue(l, true);
                pushValue(l, ret);
                return 2;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetSentence_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.SetSentence(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int SetSentenceText_s(IntPtr l) {
            try {
                System.String a1;
                checkType(l, 1, out a1);
                TTUtil.SetSentenceText(a1);
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_indexMap(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.indexMap);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_indexMap(IntPtr l) {
            try {
                // The field is Int32, so the value is read with the Int32 checkType overload
                // instead of being accepted as a raw Lua number.
                System.Int32 v;
                checkType(l,2,out v);
                TTUtil.indexMap=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_userid(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.userid);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_userid(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                // A non-string value at index 2 makes checkType throw, so TTUtil.userid keeps its
                // previous value when the assignment fails.
                TTUtil.userid=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_username(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.username);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_username(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.username=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_currentVersion(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.currentVersion);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_currentVersion(IntPtr l) {
            try {
                System.Int32 v;
                checkType(l,2,out v);
                TTUtil.currentVersion=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_appVersion(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.appVersion);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_appVersion(IntPtr l) {
            try {
                // appVersion is read as Double while currentVersion above is Int32. Each setter
                // uses its field's own type, so the two cannot share one checkType overload.
                System.Double v;
                checkType(l,2,out v);
                TTUtil.appVersion=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_isReview(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.isReview);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_isReview(IntPtr l) {
            // The value is read as System.Boolean and stored directly in the static field.
            try {
                System.Boolean v;
                checkType(l,2,out v);
                TTUtil.isReview=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_bookChallengeInfo(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.bookChallengeInfo);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_bookChallengeInfo(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.bookChallengeInfo=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_bookReadInfo(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.bookReadInfo);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_bookReadInfo(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.bookReadInfo=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_errorIgnoreList(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.errorIgnoreList);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_errorIgnoreList(IntPtr l) {
            try {
                // The generic checkType converts the Lua value at index 2 into a List of strings.
                // A value it cannot convert throws, and errorIgnoreList is left unchanged.
                System.Collections.Generic.List<System.String> v;
                checkType<System.Collections.Generic.List<System.String>>(l,2,out v);
                TTUtil.errorIgnoreList=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_errorUploadPath(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.errorUploadPath);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_errorUploadPath(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.errorUploadPath=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_versionInfoDic(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.versionInfoDic);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_versionInfoDic(IntPtr l) {
            try {
                System.Collections.Generic.Dictionary<System.String,System.Object> v;
                // Dictionary values are typed as Object, so entries of any type can be stored.
                // Callers reading them back through get_versionInfoDic get whatever pushValue
                // produces for the dictionary.
                checkType<System.Collections.Generic.Dictionary<System.String,System.Object>>(l,2,out v);
                TTUtil.versionInfoDic=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_localVersionInfoDic(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.localVersionInfoDic);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_localVersionInfoDic(IntPtr l) {
            try {
                System.Collections.Generic.Dictionary<System.String,System.Object> v;
                // Same conversion as set_versionInfoDic, but it assigns localVersionInfoDic. The
                // two dictionaries are separate static fields.
                checkType<System.Collections.Generic.Dictionary<System.String,System.Object>>(l,2,out v);
                TTUtil.localVersionInfoDic=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_currentSentence(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.currentSentence);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_currentSentence(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.currentSentence=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_currentSentenceText(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.currentSentenceText);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_currentSentenceText(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.currentSentenceText=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_currentRecordFilePath(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.currentRecordFilePath);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_currentRecordFilePath(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                // Plain string assignment. The value is stored as given, with no path checks made
                // here.
                TTUtil.currentRecordFilePath=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int get_currentUploadRecordPath(IntPtr l) {
            try {
                pushValue(l, true);
                pushValue(l, TTUtil.currentUploadRecordPath);
                return 2;
            }
            catch (Exception e) {
                return error(l, e);
            }
        }
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        [UnityEngine.Scripting.Preserve]
        static public int set_currentUploadRecordPath(IntPtr l) {
            try {
                System.String v;
                checkType(l,2,out v);
                TTUtil.currentUploadRecordPath=v;
                pushValue(l, true);
                return 1;
            }
            catch(Exception e) {
                return error(l, e);
            }
        }
        /// <summary>
        /// reg has to be called while the Lua state l is being set up, before any script uses
        /// TTUtil. The order inside it matters: getTypeTable opens the table, the addMember calls
        /// fill it, and createTypeMetatable closes it.
        /// </summary>
        [UnityEngine.Scripting.Preserve]
        static public void reg(IntPtr l) {
            // Must come first, because every addMember call below writes into the tables this call
            // leaves on the Lua stack.
            getTypeTable(l,"TTUtil");
            // The Lua name is taken from the delegate's method name. SLua strips the _s suffix and
            // files the function as static, so Lua calls TTUtil.SetLayer; renaming a C# method
            // here changes the name scripts must use.
            addMember(l,SetLayer_s);
            addMember(l,CheckBox_s);
            addMember(l,ToTime_s);
            addMember(l,ScreenToLocal_s);
            addMember(l,GetApplicationPlatform_s);
            addMember(l,GetUserID_s);
            addMember(l,GetUserName_s);
            addMember(l,SetBookChallengeInfo_s);
            addMember(l,SetbookReadInfo_s);
            addMember(l,AddToErrorIgnoreList_s);
            addMember(l,SetErrorUploadPath_s);
            addMember(l,GetValueByName_s);
            addMember(l,GetLocalValueByName_s);
            addMember(l,SetSentence_s);
            addMember(l,SetSentenceText_s);
            // The field name is registered with its getter and setter. The final false marks the
            // property as static, which matches the wrappers, since they read no instance.
            addMember(l,"indexMap",get_indexMap,set_indexMap,false);
            addMember(l,"userid",get_userid,set_userid,false);
            addMember(l,"username",get_username,set_username,false);
            addMember(l,"currentVersion",get_currentVersion,set_currentVersion,false);
            addMember(l,"appVersion",get_appVersion,set_appVersion,false);
            addMember(l,"isReview",get_isReview,set_isReview,false);
            addMember(l,"bookChallengeInfo",get_bookChallengeInfo,set_bookChallengeInfo,false);
            addMember(l,"bookReadInfo",get_bookReadInfo,set_bookReadInfo,false);
            addMember(l,"errorIgnoreList",get_errorIgnoreList,set_errorIgnoreList,false);
            addMember(l,"errorUploadPath",get_errorUploadPath,set_errorUploadPath,false);
            addMember(l,"versionInfoDic",get_versionInfoDic,set_versionInfoDic,false);
            addMember(l,"localVersionInfoDic",get_localVersionInfoDic,set_localVersionInfoDic,false);
            addMember(l,"currentSentence",get_currentSentence,set_currentSentence,false);
            addMember(l,"currentSentenceText",get_currentSentenceText,set_currentSentenceText,false);
            addMember(l,"currentRecordFilePath",get_currentRecordFilePath,set_currentRecordFilePath,false);
            addMember(l,"currentUploadRecordPath",get_currentUploadRecordPath,set_currentUploadRecordPath,false);
            // Must come last. It binds constructor and typeof(TTUtil) to the table built above,
            // and members added after this call would not be part of it.
            createTypeMetatable(l,constructor, typeof(TTUtil));
        }
    }
