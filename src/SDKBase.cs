/****************************
 * 
 * SDK基类
 * 
 * **************************/
public class SDKBase
{
    /// <summary>
    /// The defaults do nothing, so a platform subclass only overrides the calls it supports.
    /// </summary>
    public virtual void SetDebugLevel(int _level)
    {

    }
    /// <summary>
    /// 初始化SDK 页面初始化时调用
    /// </summary>
    public virtual int InitSDK(string jsonData)
    {
        // -1 is the result when no platform subclass handles initialisation.
        return -1;
    }

    public virtual void Login(string jsonData)
    {

    }

    public virtual void Logout(string jsonData)
    {

    }

    public virtual void Pay(string jsonData)
    {

    }
    /// <summary>
    /// 提交用户相关信息
    /// </summary>
    /// <param name="jsonData">用户相关信息</param>
    public virtual void SubmitExtendData(string jsonData)
    {

    }

    /// <summary>
    /// 弹出之前游戏本有的客服
    /// </summary>
    /// <param name="jsonData">  { "UID":"游戏内玩家ID","Name":"游戏内玩家名字","Phone":"游戏内玩家手机号码，以逗号“，”分割","Email":"游戏内玩家邮箱，多个邮箱以逗号“，”分割"}</param>
    public virtual void CreateFloatButton(string jsonData)
    {
    }

    /// <summary>
    /// 关闭邮箱界面
    /// </summary>
    public virtual void DestoryFloatButton(string jsonData)
    {
    }

    /// <summary>
    /// 分享
    /// </summary>
    public virtual void Share(string jsonData)
    {

    }

    public virtual void CustomShare(string text)
    {

    }

    public virtual void GotoScorePage(string appId)
    {

    }

    /// <summary>
    /// productNos is passed on unchanged; the base version ignores it.
    /// </summary>
    public virtual void GetProductDetail(string productNos)
    {

    }
}
