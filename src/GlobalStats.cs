// Session counters shared by the scenes (not saved).
public class GlobalStats
{
	public bool[] ShowArtefactInShop = new bool[5];
	public float OnChapterTime;
	public bool HoWithOutHint;
	public int NumHoWithOutHint;
}
