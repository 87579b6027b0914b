/// <summary>
/// Generic Singleton class
/// </summary>
public class Singleton<T> where T : new ()
{
	/// <summary>
	/// Created eagerly when the type is first used. new T() never yields null, so Instance is never
	/// null.
	/// </summary>
	private static T instance = new T();
	
	protected Singleton()
	{
	}
	
	public static T Instance
	{
		get
		{
			return instance;
		}
	}
}
