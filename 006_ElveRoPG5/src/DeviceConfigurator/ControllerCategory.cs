namespace ElveRo.PG5.DeviceConfigurator
{
	/// <summary>
	/// Category of a controller.
	/// </summary>
	public enum ControllerCategory
	{
		/// <summary>
		/// NotDefined is last so it can serve as the fallback when no category applies.
		/// </summary>
		Classic,
		EthernetRIO,
		SmartRIO,
		XX7,
		BuES,
		Eline,
		Irm,
		NotDefined
	}

	/// <summary>
	/// Allowed transfers of the device settings.
	/// </summary>
	public enum UpDownloadOptions
	{
		/// <summary>
		/// Tells which transfer directions are allowed for a device's settings; NoAccess blocks
		/// both.
		/// </summary>
		UploadAndDownload,
		UploadOnly,
		DownloadOnly,
		NoAccess
	}
}
