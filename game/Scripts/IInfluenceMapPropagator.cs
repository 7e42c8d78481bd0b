/// <summary>
/// Something that gives influence to the influence map at the graph point nearest to it: hunters
/// and hiding places make points safer or more dangerous for the runners' escape planning.
/// </summary>
public interface IInfluenceMapPropagator
{
	GraphPoint_InfluenceMap influenceMapPosition { get; }
	float influenceMapValue { get; }
}
