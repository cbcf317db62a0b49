namespace Garsatra.Editor.Parameters
{
	/// <summary>
	/// базовый класс параметров, который должен уметь пересчитывать истинные величины в затребованные.
	/// </summary>
	public abstract class ScaledParameters
	{
		/// <summary>
		/// Задать масштаб.
		/// </summary>
		public double Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
				// NewScaleSet runs after the field is stored, so overrides already see the new
				// value in Scale.
				NewScaleSet(value);
			}
		}
		/// <summary>
		/// Масштаб.
		/// </summary>
		protected double scale = 1;
		/// <summary>
		/// Масштабная перезалива новых параметров в создаваемый глиф
		/// </summary>
		/// <param name="newscale">Новый масштаб</param>
		protected virtual void NewScaleSet(double newscale)
		{
		}

		/// <summary>
		/// Производит пересчет параметров для имеющихся визуалов, использующих их - "заглушек".
		/// </summary>
		/// <param name="newscale">Новый масштаб fitting</param>
		public virtual void CountRealValues(double newscale)
		{
		}

	}
}
