namespace ParticleManLibrary
{
	/// <summary>
	/// This is the class for an effect parameter.
	/// </summary>
	public class EffectParam
	{
		#region Properties
		/// <summary>
		/// The name of the parameter
		/// </summary>
		private string _Name;

		/// <summary>
		/// The name of the parameter
		/// </summary>
		public string Name
		{
			// SetEffectParam matches parameters by this name, so a parameter with an existing name
			// replaces the earlier one.
			get { return _Name; }
			set { _Name = value; }
		}

		/// <summary>
		/// The value of the parameter
		/// </summary>
		private object _Value;

		/// <summary>
		/// The value of the parameter
		/// </summary>
		public object Value
		{
			get { return _Value; }
			set { _Value = value; }
		}
		#endregion
	}
}
