/*
 * Holds the caisse display and behaviour settings as bindable properties. Each property has a
 * backing field with a default, and each setter writes only through SetProperty inherited from
 * ViewModelBase. No setter reads or changes another property, so every setting is independent of
 * the others.
 */
using Telrilor.Caisse.Desktop.Common;

namespace Telrilor.Caisse.Desktop.ViewModels
{
	public class AppSettingsViewModel : ViewModelBase
	{
		private bool _displayImageInCaisse = true;
		public bool DisplayImageInCaisse
		{
			get
			{
				return _displayImageInCaisse;
			}
			set
			{
				SetProperty(ref _displayImageInCaisse, value);
			}
		}

		/// <summary>
		/// Starts at 250, and the setter passes any int through without clamping.
		/// </summary>
		private int _maxShortcutLength = 250;
		public int MaxShortcutLength
		{
			get
			{
				return _maxShortcutLength;
			}
			set
			{
				SetProperty(ref _maxShortcutLength, value);
			}
		}

		private int _zoomInCaisse = 100;
		public int ZoomInCaisse
		{
			get
			{
				return _zoomInCaisse;
			}
			set
			{
				SetProperty(ref _zoomInCaisse, value);
			}
		}

		private string _printOnPay = "";
		public string PrintOnPay
		{
			get
			{
				return _printOnPay;
			}
			set
			{
				SetProperty(ref _printOnPay, value);
			}
		}

		private string _keyboardOnCaisse = "";
		public string KeyboardOnCaisse
		{
			get
			{
				return _keyboardOnCaisse;
			}
			set
			{
				SetProperty(ref _keyboardOnCaisse, value);
			}
		}

		private bool _prixTTC = true;
		public bool PrixTTC
		{
			get
			{
				return _prixTTC;
			}
			set
			{
				SetProperty(ref _prixTTC, value);
			}
		}

		private bool _authorizeNegatif = true;
		public bool AuthorizeNegatif
		{
			get
			{
				return _authorizeNegatif;
			}
			set
			{
				SetProperty(ref _authorizeNegatif, value);
			}
		}

		/// <summary>
		/// Unlike the other string settings here, this starts as null rather than empty.
		/// </summary>
		private string _businessName;
		public string BusinessName
		{
			get
			{
				return _businessName;
			}
			set
			{
				SetProperty(ref _businessName, value);
			}
		}

		/// <summary>
		/// The array is stored by reference, so editing its bytes in place does not go through the
		/// setter.
		/// </summary>
		private byte[] _businessLogo;
		public byte[] BusinessLogo
		{
			get
			{
				return _businessLogo;
			}
			set
			{
				SetProperty(ref _businessLogo, value);
			}
		}
	}
}
