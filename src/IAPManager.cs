/*
 * Starts in-app payment on Android by calling methods on a Java object obtained from a static
 * getter. IAPManager creates itself on first access and is kept across scene loads. IAPInit passes
 * the product list JSON and a public key, and IAPPay passes one product id. Neither returns a
 * result here. ProductData holds an id, price and currency code as strings.
 */
using UnityEngine;
/// <summary>
/// 应用内支付
/// </summary>
public class IAPManager : MonoBehaviour
{

    static IAPManager _instance = null;

    NativeModule _nativeModule;

    /// <summary>
    /// The first call creates a new GameObject holding the component, and DontDestroyOnLoad keeps
    /// that object alive through scene loads; later calls return the cached one.
    /// </summary>
    public static IAPManager Instance()
    {
        if (_instance == null)
        {
            GameObject go = new GameObject("IAPManager");
            _instance = go.AddComponent<IAPManager>();
            DontDestroyOnLoad(go);
        }
        return _instance;
    }

    NativeModule natvieModule
    {
        get
        {
            _nativeModule = PokerClient.Instance.FindModule<NativeModule>("NativeModule");
            return _nativeModule;
        }
    }

    void Awake()
    {
    }

    void Destroy()
    {
    }

    public void IAPInit(string allProductIDJson)
    {
        // A single-argument call binds to this overload, which passes an empty key.
        IAPInit(allProductIDJson, string.Empty);
    }

    /// <summary>
    /// 支付初始化接口
    /// </summary>
    /// <param name="allProductIDJson"></param>
    /// <param name="googlePublicKey"></param>
    public void IAPInit(string allProductIDJson, string googlePublicKey="")
    {
        // Each call builds a fresh Java class handle and fetches the object again. The using
        // blocks release both handles when the call returns.
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.MainActivity"))
        {
            using (AndroidJavaObject activity = jc.CallStatic<AndroidJavaObject>("getSDkObj"))
            {
                activity.Call("initIAP", new object[2] { allProductIDJson, googlePublicKey });
            }
        }
    }
    /// <summary>
    /// 开启支付调用接口
    /// </summary>
    /// <param name="productID"></param>
    public void IAPPay(string productID)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.secondfury.nativetoolkit.MainActivity"))
        {
            using (AndroidJavaObject activity = jc.CallStatic<AndroidJavaObject>("getSDkObj"))
            {
                activity.Call("googlePay", new object[1] { productID});
            }
        }
    }
}

internal class ProductData
{
    string id = string.Empty;
    string price = string.Empty;
    string priceCurrencyCode = string.Empty;
    public ProductData(string id, string price, string priceCurrencyCode)
    {
        this.id = id;
        this.price = price;
        this.priceCurrencyCode = priceCurrencyCode;
    }
}
