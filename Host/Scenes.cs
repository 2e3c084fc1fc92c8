// The root objects of the game's scenes, as Unity's scene files would hold them. The blank scene
// fills every serialized field that is not set here; only what a job needs beyond that is set.
using UnityEngine;

public static class Scenes
{
	static T root<T>() where T : Component
	{
		return new GameObject(typeof(T).Name).AddComponent<T>();
	}

	/// <summary>Boot: preLoading starts the client; the web page's calls come in on JavascriptLogin.</summary>
	public static void scene0()
	{
		root<preLoading>();
		root<JavascriptLogin>();
	}

	/// <summary>The lobby.</summary>
	public static void scene1()
	{
		root<DataManager>();
		root<MainMenu>();
	}

	/// <summary>The game table.</summary>
	public static void scene2()
	{
		root<DataManager>();
		root<GameManager>();
		root<GamePlayHud>();
	}
}
