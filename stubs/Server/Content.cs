/*
 * Stand-in for the game's HTTP server: what the server holds. A small list of winnable deals for
 * the daily challenge, two store themes and two campaign flags, defined here in code. At start it
 * builds every file it serves in memory: blank PNG placeholders (written with zlib and a computed
 * CRC32) and one zip per theme holding data.json (a ThemeDetails) beside the images it names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;

namespace Server
{
	public class ThemeDefinition
	{
		public string id;
		public uint color;		// RGBA of the blank images

		public ThemeDefinition(string id, uint color)
		{
			this.id = id;
			this.color = color;
		}
	}

	public static class Content
	{
		// Three winnable deals (draw one), checked by a solver. Encoded as Card.FIRST_DECK: value
		// char then suit digit (1 spade, 2 diamond, 3 club, 4 heart).
		public static readonly string[] Deals = {
			"52823123T4323391Q354T38351Q26244J36473933443K112K2946353J1711114Q16124T2134181K4722221Q48474J2T14292J4K3",
			"32T274K36184K163T3J1227253Q2T1J49391315143K4T44294Q32314735254341112826224Q1J38141Q433134471J2K283649221",
			"52917242815332K1K2T421248293547331438394846171233411T1T2J312Q3J2Q2Q49233K3T3K474J444Q113641463J122625141",
		};

		public static readonly ThemeDefinition[] Themes = {
			new ThemeDefinition("ocean", 0x2E6FB7FF),
			new ThemeDefinition("forest", 0x2F7D3AFF),
		};

		// Flag names as ThemeManager.OnCampaignName and FlagToUrl produce them; the colours of
		// each flag's backgrounds (the first is the flag id, the next ones flag_1, flag_2...).
		public static readonly Dictionary<string, uint[]> Flags = new Dictionary<string, uint[]> {
			{ "girl", new uint[] { 0xE8A0C0FF, 0xC07090FF } },
			{ "cat", new uint[] { 0xD9B26AFF } },
		};

		// Sizes that ThemeManager slices: a 13 by 4 sheet of 144x218 card faces, one card back,
		// a downloaded theme background, a campaign background.
		public const int FACE_WIDTH = 13 * 144, FACE_HEIGHT = 4 * 218;
		public const int BACK_WIDTH = 144, BACK_HEIGHT = 218;
		public const int BG_WIDTH = 1080, BG_HEIGHT = 1920;
		public const int FLAG_WIDTH = 540, FLAG_HEIGHT = 960;
		public const int THUMB_WIDTH = 270, THUMB_HEIGHT = 480;

		public static string ThumbnailPath(string themeId)
		{
			return "/files/themes/" + themeId + "/thumbnail.png";
		}

		public static string ZipPath(string themeId)
		{
			return "/files/themes/" + themeId + ".zip";
		}

		public static string FlagImagePath(string flag, int index)
		{
			return "/files/flags/" + flag + "/" + index + ".png";
		}

		/// <summary>
		/// Every file the server serves, by path.
		/// </summary>
		public static Dictionary<string, byte[]> BuildFiles()
		{
			var files = new Dictionary<string, byte[]>();
			foreach (ThemeDefinition theme in Themes)
			{
				files[ThumbnailPath(theme.id)] = Png.Blank(THUMB_WIDTH, THUMB_HEIGHT, theme.color);
				files[ZipPath(theme.id)] = BuildThemeZip(theme);
			}
			foreach (var flag in Flags)
			{
				for (int i = 0; i < flag.Value.Length; i++)
				{
					files[FlagImagePath(flag.Key, i)] = Png.Blank(FLAG_WIDTH, FLAG_HEIGHT, flag.Value[i]);
				}
			}
			return files;
		}

		/// <summary>
		/// data.json and the three images it names, at the zip's root (Store.SaveZip unpacks the
		/// zip into a folder named after the theme id).
		/// </summary>
		public static byte[] BuildThemeZip(ThemeDefinition theme)
		{
			var details = new Dictionary<string, object> {
				{ "id", theme.id },
				{ "cardface", new Dictionary<string, string> { { "id", theme.id + "_face" }, { "file", "cardface.png" } } },
				{ "cardback", new Dictionary<string, string> { { "id", theme.id + "_back" }, { "file", "cardback.png" } } },
				{ "bg", new Dictionary<string, string> { { "id", theme.id + "_bg" }, { "file", "background.png" } } },
			};
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					AddEntry(zip, "data.json", Encoding.UTF8.GetBytes(JsonSerializer.Serialize(details)));
					AddEntry(zip, "cardface.png", Png.Blank(FACE_WIDTH, FACE_HEIGHT, theme.color));
					AddEntry(zip, "cardback.png", Png.Blank(BACK_WIDTH, BACK_HEIGHT, theme.color));
					AddEntry(zip, "background.png", Png.Blank(BG_WIDTH, BG_HEIGHT, theme.color));
				}
				return stream.ToArray();
			}
		}

		static void AddEntry(ZipArchive zip, string name, byte[] bytes)
		{
			ZipArchiveEntry entry = zip.CreateEntry(name, CompressionLevel.Optimal);
			using (Stream s = entry.Open())
			{
				s.Write(bytes, 0, bytes.Length);
			}
		}
	}

	/// <summary>
	/// A blank PNG of one colour, 8-bit RGBA, no interlace.
	/// </summary>
	public static class Png
	{
		static readonly uint[] crcTable = BuildCrcTable();

		public static byte[] Blank(int width, int height, uint rgba)
		{
			var output = new MemoryStream();
			output.Write(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G', 0x0D, 0x0A, 0x1A, 0x0A });

			var header = new MemoryStream();
			WriteBigEndian(header, (uint)width);
			WriteBigEndian(header, (uint)height);
			header.Write(new byte[] { 8, 6, 0, 0, 0 });	// depth 8, RGBA, deflate, filter 0, no interlace
			WriteChunk(output, "IHDR", header.ToArray());

			byte[] row = new byte[1 + width * 4];	// filter byte 0, then the pixels
			for (int x = 0; x < width; x++)
			{
				row[1 + x * 4] = (byte)(rgba >> 24);
				row[2 + x * 4] = (byte)(rgba >> 16);
				row[3 + x * 4] = (byte)(rgba >> 8);
				row[4 + x * 4] = (byte)rgba;
			}
			var data = new MemoryStream();
			using (var z = new ZLibStream(data, CompressionLevel.Optimal, true))
			{
				for (int y = 0; y < height; y++)
				{
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(output, "IDAT", data.ToArray());
			WriteChunk(output, "IEND", new byte[0]);
			return output.ToArray();
		}

		static void WriteChunk(Stream output, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteBigEndian(output, (uint)data.Length);
			output.Write(typeBytes, 0, 4);
			output.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			crc = Crc(crc, typeBytes);
			crc = Crc(crc, data);
			WriteBigEndian(output, crc ^ 0xFFFFFFFF);
		}

		static uint Crc(uint crc, byte[] bytes)
		{
			foreach (byte b in bytes)
			{
				crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			}
			return crc;
		}

		static uint[] BuildCrcTable()
		{
			var table = new uint[256];
			for (uint n = 0; n < 256; n++)
			{
				uint c = n;
				for (int k = 0; k < 8; k++)
				{
					c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
				}
				table[n] = c;
			}
			return table;
		}

		static void WriteBigEndian(Stream s, uint v)
		{
			s.Write(new byte[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
		}
	}
}
