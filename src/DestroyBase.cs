/// <summary>
/// Base for destroy behaviours; subclasses implement Destroy for a source tile.
/// </summary>
public abstract class DestroyBase {

	public abstract void Destroy (TileBehaviour sourceTile);
}
