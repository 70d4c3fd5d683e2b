/*
 * Stored health score for one verb form: 0 marks it excluded, other values lie in kMin..kMax, and
 * a new form starts at kDefault with no change time.
 */
using SQLite;

namespace TorriVo.Core
{
	public class VerbFormHealth
	{
		public const int kTimeStep = 64800;

		public const int kExcluded = 0;
		public const int kMin = 1;
		public const int kDefault = 5;
		public const int kMax = 7;

		[PrimaryKey]
		public int Id { get;  set; } // verbFormId
		public uint Value { get; set; } = kDefault;
		public long? LastChangeUtc { get; set; }

		public static VerbFormHealth CreateDefault(int verbFormId) {
			return new VerbFormHealth
			{
				Id = verbFormId
			};
		}

		public static VerbFormHealth CreateExcluded(int verbFormId) {
			return new VerbFormHealth
			{
				Id = verbFormId,
				Value = kExcluded
			};
		}
	}
}
