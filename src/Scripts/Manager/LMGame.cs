// The protobuf contracts of the text tables that GameRes loads from Resources/Export.
using System.Collections.Generic;
using ProtoBuf;

namespace LMGame
{
	public enum enLocalization
	{
		KEY_EN = 0,
		KEY_CN = 1,
	}

	// the ids of the texts in the language tables
	public enum enLanguage
	{
		PRESS_TILDA = 1,
		WARP_IN_FIGHTER = 2,
	}

	[ProtoContract]
	public class LocalizationItem
	{
		[ProtoMember(1)]
		public int mID;
		[ProtoMember(2)]
		public string mLanguage;
	}

	[ProtoContract]
	public class Localization
	{
		[ProtoMember(1)]
		public List<LocalizationItem> mSzDataList { get; set; } = new List<LocalizationItem>();
	}

	[ProtoContract]
	public class LanguageItem
	{
		[ProtoMember(1)]
		public int mID;
		[ProtoMember(2)]
		public string mValue;
	}

	[ProtoContract]
	public class Language
	{
		[ProtoMember(1)]
		public List<LanguageItem> mSzDataList { get; set; } = new List<LanguageItem>();
	}
}
