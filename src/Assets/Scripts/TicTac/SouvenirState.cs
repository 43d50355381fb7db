/// <summary>
/// Holds whether a souvenir has been found and whether it is solved.
/// </summary>
public class SouvenirState{

	public bool m_found;
	public bool m_solved;

	public SouvenirState(){ }
}
