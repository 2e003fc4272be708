/*
 * Holds one numbered row's tile containers and recomputes from their states whether the row is
 * still.
 */
using System.Collections.Generic;

public class ContainerRow
{
	public int rowId;

	public bool isRowStill = true;

	public List<TileContainerBase> rowContainers;

	public bool isChecked;

	public ContainerRow(int id)
	{
		this.rowId = id;
		this.rowContainers = new List<TileContainerBase>();
	}

	public void UpdateRowState()
	{
		this.isRowStill = true;
		foreach (TileContainerBase current in this.rowContainers)
		{
			if (current.containerState == TileContainerStateEnum.Unfilled)
			{
				// Unfilled containers that are isolated, caged or of Empty type leave the row
				// still; the first other one ends the scan.
				if (!current.isIsolated && current.containerType != TileContainerTypeEnum.Empty && !current.isCaged)
				{
					this.isRowStill = false;
					break;
				}
			}
		}
	}
}
