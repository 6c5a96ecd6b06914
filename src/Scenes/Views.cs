/// <summary>
/// Registers every code-built scene and prefab with the engine, in place of the editor's asset files.
/// </summary>
public static class Views
{
	public static void RegisterAll()
	{
		HomeViews.Register();
		PopupViews.Register();
		HuntViews.Register();
	}
}
