/*
 * Plain value types and enums for converting configurations: per-slot IO data kept in a
 * MemoryStream, input and output transfer definitions, a choice between automatic and user-defined
 * peripheral addressing, and a set of slot kinds.
 */
namespace ElveRo.PG5.ConfigurationConversion
{
	using System.IO;
	using ElveRo.PG5.SymbolDefinitionBuilder;

	public struct IOSlotConfiguration
	{
		public ushort usGlobalSlotNumber;
		public ushort usModuleIdent;
		public MemoryStream streamConfigurations;
	}

	/// <summary>
	/// InputTransferDefinition and OutputTransferDefinition are mirror images. An input copies from
	/// a numeric source address into a typed media address, and an output copies from a typed media
	/// address to a numeric destination address.
	/// </summary>
	public struct InputTransferDefinition
	{
		public bool bEnabled;
		public byte byFunctionNumber;
		public byte byNumberOfElement;
		public uint iSourceAddress;
		public byte iShiftFlagAddress;
		public SymbolType DestinationMediaType;
		public uint iDestinationMediaAddress;
		public bool bMediaAddressDynamic;
	}

	public struct OutputTransferDefinition
	{
		public bool bEnabled;
		public byte byFunctionNumber;
		public byte byNumberOfElement;
		public SymbolType SourceMediaType;
		public uint iSourceMediaAddress;
		public uint iDestinationAddress;
		public byte iShiftFlagAddress;
		public bool bMediaAddressDynamic;
	}

	public enum PeripheralAddressDefinitionType
	{
		auto,
		userdef
	}

	public enum SlotTypes
	{
		IOSlot,
		Expansion,
		OnboardIO,
		Socket
	}
}
