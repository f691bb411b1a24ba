namespace Bird.Fly {

	/// <summary>
	/// Addresses a grid cell and flattens it column-major: column × rows + row, so (2,1) with 4
	/// rows is 9.
	/// </summary>
	public struct GridIndex {
		public int column;
		public int row;

		public bool IsEqualToIndex (GridIndex index) {
			return index.column == column && index.row == row;
		}

		public int ToSingleDimension (int numberOfRows) {
			return (column * numberOfRows) + row ;
		}
	}
	
}
