/// <summary>
/// Layer id paired with a sync layer id, which defaults to -1.
/// </summary>
public class LayerId {
	public LayerId(int id, int syncLayerID = -1) {
		this.id = id;
		this.syncLayerId = syncLayerID;
	}
	public int id {get; private set;}
	public int syncLayerId {get; private set;}
}
