/// <summary>
/// Research ids that an interaction mode can require; Base is the only one.
/// </summary>
public enum ResearchId {
	Base,
}
