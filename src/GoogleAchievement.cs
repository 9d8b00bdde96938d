/// <summary>
/// Holds one achievement, either standard with an unlocked flag or incremental with steps and
/// totalSteps. Each constructor fills the fields only when type matches its kind; otherwise every
/// field keeps its default, such as a null id.
/// </summary>
public class GoogleAchievement
{
	public const int TYPE_STANDARD = 0;
	public const int TYPE_INCREMENTAL = 1;
	
	public string id;
	public string name;
	public int type;
	
	public bool unlocked;
	
	public int steps;
	public int totalSteps;
	
	public GoogleAchievement(
		string id,
		string name, 
		int type, 
		int steps, 
		int totalSteps)
	{
		if(type == TYPE_INCREMENTAL)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			
			this.steps = steps;
			this.totalSteps = totalSteps;
			
			this.unlocked = false;
		}
	}
	
	public GoogleAchievement(
		string id,
		string name, 
		int type,
		bool unlocked)
	{
		if(type == TYPE_STANDARD)
		{
			this.id = id;
			this.name = name;
			this.type = type;
			
			this.steps = 0;
			this.totalSteps = 0;
			
			this.unlocked = unlocked;
		}
	}
}
