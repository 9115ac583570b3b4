/*
 * Holds a serializable record of integer stats, a cash string and two timer pairs, each pair being
 * a whole duration and a float remaining time. Every field has a plain get/set property with no
 * checks, so any value is accepted.
 */
using System;

[Serializable]
public class BoostManager 
{
	//属性存储区
	int id;
	int nameIdx;
	int gender;
	int rank;
	int type;
	int boostEffect;
	/// <summary>
	/// Stored as a string, not a number.
	/// </summary>
	string hiredCash;
	int assignedPos;

	int boostTime;
	/// <summary>
	/// A float, so it can hold fractional remainders while BoostTime stays whole.
	/// </summary>
	float leftBoostTime;

	int freezTime;
	float leftFreezTime;


	public BoostManager(){}

	public void Say()
	{
		// Writes only nameIdx and gender to the console.
		Console.WriteLine("nameIdx：{0}，gender{1}", nameIdx, gender);
	}

	//用于简化书写
	public int NameIdx
	{
		get {return nameIdx; }
		set	{ nameIdx = value; }
	}

	//用于简化书写
	public int Gender
	{
		get {return gender; }
		set	{ gender = value; }
	}


	//用于简化书写
	public int Rank
	{
		get {return rank; }
		set	{ rank = value; }
	}

	//用于简化书写
	public int Type
	{
		get {return type; }
		set	{ type = value; }
	}
	//用于简化书写
	public int BoostTime
	{
		get {return boostTime; }
		set	{ boostTime = value; }
	}

	public int BoostEffect
	{
		get {return boostEffect; }
		set	{ boostEffect = value; }
	}

	public string HiredCash
	{
		get { return hiredCash; }
		set { hiredCash = value; }
	}

	public int AssignedPos
	{
		get { return assignedPos; }
		set { assignedPos = value; }
	}

	public float LeftBoostTime
	{
		get { return leftBoostTime; }
		set { leftBoostTime = value; }
	}

	public int FreezTime
	{
		get { return freezTime; }
		set { freezTime = value; }
	}
	

	public float LeftFreezTime
	{
		get { return leftFreezTime; }
		set { leftFreezTime = value; }
	}

	public int Id
	{
		get { return id; }
		set { id = value; }
	}
}
