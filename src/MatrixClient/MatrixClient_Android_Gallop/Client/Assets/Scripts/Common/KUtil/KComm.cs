/*
 * Holds KCount, a small counter that a caller arms with SetCount and then advances until it
 * reaches the limit.
 */
using UnityEngine;

/// <summary>
/// Comm Tools
/// </summary>
public class KComm
{
	public class KCount
	{
		public int count = 0;
		
		public int countLimit;

		public void SetCount(int count)
		{
			this.count = 0;
			countLimit = count;
		}

		public bool UpdateCount()
		{ 
			// Increments first and then compares, so after SetCount(3) the third call returns
			// true. A limit of 0 or less is already over on the first call.
			return (++count) >= countLimit;
		}

		public bool IsCountEnd()
		{ 
			return count >= countLimit;
		}

		public void clean()
		{
			count = 0;
			countLimit = 0;
		}
	}
}
