/*
 * Enumerations shared across the game: build and platform settings, language choice, banner
 * placement, card suits and ranks, card places and last-move bookkeeping.
 */
using Assets.Scripts.Managers;
using UnityEngine;

namespace Assets.Scripts
{
	public enum BuildMode
	{
		Development,
		Production
	}

	public enum Language
	{
		English,
		German,
		Italian,
		French,
		Other
	}

	public enum TargetPlatform
	{
		Android,
		iOS,
		Editor
	}

	public enum DebugBannerAlignment
	{
		Ignore,
		Top,
		Bottom
	}

	public enum BannerState
	{
		NoBanner,
		Top,
		Bottom
	}

	public enum CardSuit
	{
		Hearts,
		Diamonds,
		Spades,
		Clubs
	}

	public enum CardRank
	{
		/// <summary>
		/// Ace starts at 1, so rank integers run from 1 to 13, with King as 13.
		/// </summary>
		Ace = 1,
		Two,
		Three,
		Four,
		Five,
		Six,
		Seven,
		Eight,
		Nine,
		Ten,
		Jack,
		Queen,
		King
	}

	public enum FlowerSize
	{
		Small,
		Medium,
		Big
	}

	public enum CardPlace
	{
		Field,
		Remainder,
		Base
	}

	public enum LastMove
	{
		None,
		FromField,
		FromRemainder
	}

	public enum InARowPosition
	{
		Top,
		Bottom
	}
}
