namespace UnityEngine.UI
{
	// Stand-in for the UnityEngine.UI namespace (Unity UI): the scripts import it and use none of its types.
}
