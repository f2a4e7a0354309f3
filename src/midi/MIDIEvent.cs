/*
 * Holds one MIDI track event as a variable-length delta time plus an optional status byte. write
 * appends the delta bytes and then the status byte to a list, and getCount reports the same number
 * of bytes; events compare by delta time.
 */
using System.Collections.Generic;
namespace WelteRix.midi
{
	public class MIDIEvent : System.IComparable<MIDIEvent>
	{
	  protected List<byte> deltaTime;
	  protected byte? event1 = null;
  
	  public long getDeltaTime()
	  {
		return getVariableLegthValueFromByteList(deltaTime);
	  }

	  public List<byte> getDeltaTimeBytes()
	  {
		return deltaTime;
	  }
  
	  public void setDeltaTime(long deltaTime)
	  {
		this.deltaTime = getByteListFromVariableLength(deltaTime);
	  }

	  public void setDeltaTime(List<byte> deltaTime)
	  {
		this.deltaTime = deltaTime;
	  }
  
	  public byte? getEvent()
	  {
		return event1;
	  }

	  public void setEvent(byte event1)
	  {
		this.event1 = event1;
	  }
  
	  /// <summary>
	  /// Builds a MIDI variable-length quantity, 7 bits per byte, most significant first, with bit
	  /// 7 set on every byte but the last. For example, 200 gives 72 (200 % 128), then 1 + 128 =
	  /// 129 inserted in front, producing [0x81, 0x48].
	  /// </summary>
	  public List<byte> getByteListFromVariableLength(long variableLenght)
	  {
		List<byte> bytes = new List<byte>();
		int first = 0;
		while (variableLenght >= ((long)(0x7F + 1)))
		{
		  bytes.Insert(0, (byte)(first + variableLenght % (0x80)));
		  variableLenght /= ((long)(0x7F + 1));
		  first = (0x7F + 1);
		}
		bytes.Insert(0, (byte)(first + variableLenght));
		return bytes;
	  }

	  /// <summary>
	  /// Reverses the encoding by masking each byte to 7 bits from the last one and weighting by
	  /// powers of 128: [0x81, 0x48] gives 72 + 1 * 128 = 200.
	  /// </summary>
	  public long getVariableLegthValueFromByteList(List<byte> bytes)
	  {
		long result = 0;
		long multiplicator = 1;
		for (int i = bytes.Count - 1; i >= 0; i--)
		{
		  int test = (int)bytes[i];
		  result += multiplicator * (test & 0x7F);
		  multiplicator *= ((long)(0x7F + 1));
		}
		return result;
	  }
  
	  public virtual int getCount()
	  {
		int count = 0;
		if (deltaTime != null)
		{
		  count += deltaTime.Count;
		}
		if (event1 != null)
		{
		  count++;
		}
		return count;
	  }
  
	  public virtual void write(List<byte> stream)
	  {
		if (deltaTime != null)
		{
		  foreach (byte bit in deltaTime)
		  {
			stream.Add(bit);
		  }
		}
		if (event1 != null)
		{
		  stream.Add((byte)event1);
		}
	  }

	  public int CompareTo(MIDIEvent other)
	  {
		return ((int)(this.getDeltaTime() - other.getDeltaTime()));
	  }
	}
}
