namespace Obmevel.Report
{
		#region class Location
		/// <summary>
		/// Position and angle are fixed at construction, with no range checks on any value.
		/// </summary>
		internal class Location
		{
			private float _left, _top;
			private float _angle;


			public Location(float left, float top, float angle)
			{
				_left   = left;
				_top    = top;
				_angle  = angle;
			}


			///	<summary>
			///	Left position of the new image.
			///	</summary>
			public float Left {get {return _left;}}


			///	<summary>
			///	Top position of the new image.
			///	</summary>
			public float Top {get {return _top;}}


			///	<summary>
			///	Rotation angle.
			///	</summary>
			public float Angle {get {return _angle;}}
		}
		#endregion class Location


}
