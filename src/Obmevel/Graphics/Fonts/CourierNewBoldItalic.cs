namespace Obmevel.Graphics.Fonts
{
	using Fonts;

	public partial class CourierNewBoldItalic : Font, IResource
	{
		#region Constructor.
		/// <summary>
		/// Initializes a new instance of the Font class.
		/// </summary>
		///	<param name="size">Size of the font.</param>
		public CourierNewBoldItalic(float  size)
			:base(_resource.Stream, size)
		{
		}
		#endregion Constructor.


		#region IResource implementation
		public string ResourceName {get {return "CourierNewBoldItalic";}}
		#endregion IResource implementation


		#region Resource
		/// <summary>
		/// A static constructor runs before any instance is created, so _resource is set before
		/// base(_resource.Stream, size) reads it.
		/// </summary>
		static CourierNewBoldItalic()
		{
			_resource = new CourierNewBoldItalic.Resource();
		}
		#endregion Resource
	}
}
