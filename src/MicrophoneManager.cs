/*
 * Records microphone audio through its VoIP base controller and reports to the native module,
 * either as JSON or as a VoiceData object. Decode turns such bytes back into an audio clip.
 * Instance builds one persistent object that holds the input device, the audio player and this
 * controller. RecordingStart obtains a fresh packet list and OnAudioDataEncoded queues encoded
 * frames into it. RecordingEnd joins those frames unless CancelRecording cleared
 * needFinishCallBack.
 */
using System;
using DaikonForge.VoIP;
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

/// <summary>
/// Carries a finished recording to the native side: the length passed to RecordingEnd and the
/// joined sample bytes of all kept packets.
/// </summary>
public class VoiceData  
{
	public int length;
	public byte[] byteData;

	public VoiceData(int _length,byte[] _byteData)
	{
		length = _length;
		byteData = _byteData;
	}

}

public class MicrophoneManager : VoiceControllerBase
{
	NativeModule _nativeMoudle;
	static MicrophoneManager _instance = null;
	DaikonForge.VoIP.FastList<VoicePacketWrapper> voiceArr = DaikonForge.VoIP.FastList<VoicePacketWrapper>.Obtain();

	NativeModule nativeMoudle 
	{
		get 
		{
			if (_nativeMoudle == null) 
			{
				_nativeMoudle = PokerClient.Instance.FindModule<NativeModule> (PokerClient.NativeModuleName);
			}
			return _nativeMoudle;
		}
	}

	bool needFinishCallBack = true;
	//丢包率
	public float PacketLoss = 0f;

	public override bool IsLocal {
		get {
			return true;
		}
	}
	
	/// <summary>
	/// Lazily builds the singleton on a new object that is kept across scene loads. The
	/// MicrophoneInputDevice added here is the type the setters below cast microphone to.
	/// </summary>
	public static MicrophoneManager Instance() 
	{

		if(_instance == null)  
		{
			GameObject go = new GameObject("MicrophoneManager");
			GameObject.DontDestroyOnLoad(go);
			MicrophoneInputDevice device = go.AddComponent<MicrophoneInputDevice>();
			UnityAudioPlayer speaker = go.AddComponent<UnityAudioPlayer>();
			_instance = go.AddComponent<MicrophoneManager>();

		}
		return _instance;
	}


	/// <summary>
	/// 开始录音
	/// </summary>
	public void TryStartRecording()  
	{

		microphone.StartRecording();
	}

	/// <summary>   
	/// 取消录音
	/// </summary>  
	public void CancelRecording()
	{
		needFinishCallBack = false;
		microphone.StopRecording();  
	}

	/// <summary>   
	/// 完成录音
	/// </summary>     
	public void FinishRecording()     
	{   
		needFinishCallBack = true;
		microphone.StopRecording();   
	}

	/// <summary>  
	/// 在此处进入录音页面，去开启相应UI
	/// </summary>

	protected override void RecordingStart()
	{
		
		base.RecordingStart();
		voiceArr = DaikonForge.VoIP.FastList<VoicePacketWrapper>.Obtain();
		needFinishCallBack = true;

		try{

			Dictionary<string,object> dic = new Dictionary<string, object>();

			// Sends JSON such as {"stateCode":"0","Method":"OnRecordingStart"}. A failure while
			// notifying is only logged as a warning, and the method still returns normally.
			dic.Add("stateCode","0");
			dic.Add("Method","OnRecordingStart"); 

			string str = JsonConvert.SerializeObject(dic);
			nativeMoudle.NotifyHandle(str);
		}catch(Exception e){

			Debug.LogWarning(e);
		}     
	
	}   
   
	protected override void OnAudioDataEncoded(VoicePacketWrapper encodedFrame)   
	{   

		// Only a PacketLoss above 0 drops packets; a dropped one is missing from the finished data.
		if (UnityEngine.Random.Range(0f, 1f) < PacketLoss)
		{   
			return; // Discard packet   
		}   
		
		voiceArr.Enqueue(encodedFrame);
	}

	protected override void NoRecordingPermission()  
	{
		try
		{

			Dictionary<string,object> dic = new Dictionary<string, object>();

			dic.Add("stateCode","0");
			dic.Add("Method","OnNoRecordingPermission"); 

			string str = JsonConvert.SerializeObject(dic);
			nativeMoudle.NotifyHandle(str);
		}catch(Exception e){

			Debug.LogWarning(e);
		}     
	 
	}

	protected override void RecordingEnd(int length)
	{   
		
		if(!needFinishCallBack)
		{
			return;
		}   
		base.RecordingEnd(length);
	 
		FastList<byte> returnArr = DaikonForge.VoIP.FastList<byte>.Obtain();

		// Packets are joined in arrival order, and each one's sample data is released after it is
		// appended. For example, packets of 20 and 30 bytes give a 50-byte array.
		for(int i = 0, imax = voiceArr.Count; i < imax; i++)
		{
			returnArr.AddRange(voiceArr[i].GetSampleData());  
			voiceArr[i].ReleaseSampleData();
		}    
		nativeMoudle.NotifyHandle("OnRecordingFinish",new VoiceData(length,returnArr.ToArray()));
		returnArr.Release();
		voiceArr.Release(); 
	}

	/// <summary>
	/// Each frame in allData starts with a length byte that counts the whole frame, followed by 9
	/// header bytes and then the payload. A first byte of 30 puts the header at indices 1 to 9, the
	/// payload at 10 to 29 and the next frame at 30. The first frame sets the speaker sample rate
	/// to its Frequency times 1000.
	/// </summary>
	public AudioClip Decode(int seconds,byte[] allData)     
	{
		nextExpectedIndex = 0;

		int start = 0;

		int jumpLength = 0;



		FastList<byte> baseData = null;

		FastList<byte> allByteData = null;
		bool tempBool = true;
		for(int i = 0, imax = allData.Length; i <= imax; i++)
		{   
			byte tempValue = i < imax ? allData[i] : (byte)0;
			// A frame is sent when the next one begins; the last one at i == imax, the end of
			// allData.
			if(i == start)   
			{ 
				if(i > 0){

					VoicePacketWrapper pack = new VoicePacketWrapper(baseData.ToArray(),allByteData.ToArray());

					if(tempBool){

						tempBool = false;

						speaker.SetSampleRate(pack.Frequency *1000,seconds);

					}

					ReceiveAudioData(pack);    

					baseData.Release();

					allByteData.Release();    

				}


				baseData = DaikonForge.VoIP.FastList<byte>.Obtain(9);
				allByteData = DaikonForge.VoIP.FastList<byte>.Obtain();


				// The length is a single byte, so a frame spans at most 255 bytes. jumpLength
				// marks the last header index.
				start += tempValue;    
				jumpLength = i + 9;

			}   
			else if(i <= jumpLength)   
			{
				baseData.Add(tempValue);
			}   
			else if(i > jumpLength && i < start)
			{

				allByteData.Add(tempValue);
			}     
		}   
		if(baseData!=null)baseData.Release();
		if(allByteData!=null)allByteData.Release();

		return speaker.GetAudioClip();   
	}     

	/// <summary>
	/// 设置录音模式，代表品质      
	/// </summary>
	/// <param name="level">Level.1最低，2，3高</param>

	public void SetMicphoneRecordingMode(int level){

		FrequencyMode tempMD = FrequencyMode.Wide;

		// Level 1 maps to Narrow, 2 to Wide and 3 to UltraWide; any other value falls back to
		// Wide.
		switch(level)
		{   

		case 1:
			tempMD = FrequencyMode.Narrow;
			break;   
		case 2:
			tempMD = FrequencyMode.Wide;
			break;
		case 3:
			tempMD = FrequencyMode.UltraWide;
			break; 
		default:
			tempMD = FrequencyMode.Wide;
			break;    
		}         

		((MicrophoneInputDevice)microphone).Mode = tempMD;    

	}   
	/// <summary>      
	/// 录制最长时间
	/// </summary>   
	/// <param name="recordingTime">Recording time.</param>
	public void SetMaxRecordingTime(int recordingTime){     

		((MicrophoneInputDevice)microphone).maxRecordTime = recordingTime;   

	}
}
