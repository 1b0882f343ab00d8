/*
 * Encodes and decodes bytes by XORing each one with an entry from each of three 256-byte gear
 * tables, then advancing the gear positions like an odometer. Encode and decode keep separate
 * position sets, so a stream decodes correctly only if the decoder starts at the same index as the
 * encoder and sees the bytes in the same order. getInstance returns one shared object, so every
 * caller moves the same positions. ChangeGEAR switches between two table sets but leaves the
 * positions as they are.
 */
using UnityEngine;

namespace Telvirex
{
	public class Enigma
	{
		private static byte[] STATIC_GEAR1 = new byte[256]; // placeholder key
		private static byte[] STATIC_GEAR2 = new byte[256]; // placeholder key
		private static byte[] STATIC_GEAR3 = new byte[256]; // placeholder key
		
		private static byte[] Mono_GEAR1 = new byte[256]; // placeholder key
		private static byte[] Mono_GEAR2 = new byte[256]; // placeholder key
		private static byte[] Mono_GEAR3 = new byte[256]; // placeholder key
		
		/// <summary>
		/// The instance gear fields start on the static tables, and ChangeGEAR later points them at
		/// the other set.
		/// </summary>
		private byte []GEAR1 = STATIC_GEAR1;
		private byte []GEAR2 = STATIC_GEAR2;
		private byte []GEAR3 = STATIC_GEAR3;
		
		private static Enigma m_pInstance = null;
		public static Enigma getInstance()
		{
			if(m_pInstance == null)
			{
				m_pInstance = new Enigma();
			}
			
			return m_pInstance;
		}

		public void ChangeGEAR(bool isMono)
		{
			if(isMono)
			{
				this.GEAR1 = Mono_GEAR1;
				this.GEAR2 = Mono_GEAR2;
				this.GEAR3 = Mono_GEAR3;
			}
			else
			{
				this.GEAR1 = STATIC_GEAR1;
				this.GEAR2 = STATIC_GEAR2;
				this.GEAR3 = STATIC_GEAR3;
			}
		}
		
		/// <summary>
		/// Encode and decode positions move independently, so one instance can encode an outgoing
		/// stream and decode an incoming one side by side.
		/// </summary>
		private int m_iEncodeIdx1;
		private int m_iEncodeIdx2;
		private int m_iEncodeIdx3;
		
		private int m_iDecodeIdx1;
		private int m_iDecodeIdx2;
		private int m_iDecodeIdx3;
		
		private Enigma()
		{
			m_iEncodeIdx1 = 0;
			m_iEncodeIdx2 = 0;
			m_iEncodeIdx3 = 0;
			
			m_iDecodeIdx1 = 0;
			m_iDecodeIdx2 = 0;
			m_iDecodeIdx3 = 0;
		}
		
		/// <summary>
		/// Sets all three encode gears to the same position. A value at or past any gear length is
		/// logged and ignored, and the old positions are kept.
		/// </summary>
		public void SetEncodeIndex(int index)
		{
			if(index >= GEAR1.Length || index >= GEAR2.Length || index  >= GEAR3.Length)
			{
				Debug.LogError("Index is out of range. Index=" + index);
				return;
			}
			
			m_iEncodeIdx1 = index;
			m_iEncodeIdx2 = index;
			m_iEncodeIdx3 = index;
		}
		
		public void SetDecodeIndex(int index)
		{
			if(index >= GEAR1.Length || index >= GEAR2.Length || index  >= GEAR3.Length)
			{
				Debug.LogError("Index is out of range. Index=" + index);
				return;
			}
			
			m_iDecodeIdx1 = index;
			m_iDecodeIdx2 = index;
			m_iDecodeIdx3 = index;
		}
		
		/// <summary>
		/// Each byte uses one step of the encode gears, so encoding a buffer in two halves gives
		/// the same output as encoding it in one call.
		/// </summary>
		public byte []encode(byte []source)
		{
			byte []dest = new byte[source.Length];
			
			for(int i=0; i<source.Length; i++)
			{
				dest[i] = enxor(source[i]);
			}
			
			return dest;
		}
		
		public byte []decode(byte []source)
		{
			byte []dest = new byte[source.Length];
			
			for(int i=0; i<source.Length; i++)
			{
				dest[i] = dexor(source[i]);
			}
			
			return dest;
		}
		
		/// <summary>
		/// Example with 256-byte gears: after 256 calls the third index wraps to 0 and the second
		/// moves to 1. After 65,536 calls the second index wraps and the first advances.
		/// </summary>
		private byte enxor(byte source)
		{
			byte xor = (byte)(source ^ GEAR3[m_iEncodeIdx3] ^ GEAR2[m_iEncodeIdx2] ^ GEAR1[m_iEncodeIdx1]);
			
			// Process change gear
			// Gear3 change whenever encode
			if(++m_iEncodeIdx3 >= GEAR3.Length)
			{
				m_iEncodeIdx3 = 0;
				
				// Gear2 change whenever every turn of gear3
				if(++m_iEncodeIdx2 >= GEAR2.Length)
				{
					m_iEncodeIdx2 = 0;
					
					// Gear1 change whenever every turn of gear2
					m_iEncodeIdx1 = (m_iEncodeIdx1 + 1) < GEAR1.Length ? (m_iEncodeIdx1 + 1) : 0;
				}
			}
			
			return xor;
		}
		
		/// <summary>
		/// Mirrors enxor on its own indices. XOR does not depend on order, so a byte decoded at the
		/// gear positions it was encoded at comes back unchanged.
		/// </summary>
		private byte dexor(byte source)
		{
			byte xor = (byte)(source ^ GEAR1[m_iDecodeIdx1] ^ GEAR2[m_iDecodeIdx2] ^ GEAR3[m_iDecodeIdx3]);
			
			// Process change gear
			// Gear3 change whenever decode
			if(++m_iDecodeIdx3 >= GEAR3.Length)
			{
				m_iDecodeIdx3 = 0;
				
				// Gear2 change whenever every turn of gear3
				if(++m_iDecodeIdx2 >= GEAR2.Length)
				{
					m_iDecodeIdx2 = 0;
					
					// Gear1 change whenever every turn of gear2
					m_iDecodeIdx1 = (m_iDecodeIdx1 + 1) < GEAR1.Length ? (m_iDecodeIdx1 + 1) : 0;
				}
			}
			
			return xor;
		}
		
	}
}
