/*
 * Holds one user's foot profile record: creation and birth dates, height and weight, free text,
 * and many optional byte, short or int identifiers. It has no logic of its own.
 */
namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class FootProfile
    {
        public int FootProfileId { get; set; }

        public int UserId { get; set; }

        public System.DateTime CreatedDate { get; set; }

        /// <summary>
        /// Nullable identifiers such as this one stay null when unset, so code that reads them must
        /// handle the missing case.
        /// </summary>
        public byte? GenderId { get; set; }

        public byte? MeasureSystemId { get; set; }

        public byte? ArchTypeId { get; set; }

        public byte? PronationTypeId { get; set; }

        public int? ShoeSizeId { get; set; }

        public byte? JobActivityTypeId { get; set; }

        public byte? SportActivityTypeId { get; set; }

        public string Description { get; set; }

        public bool? IsCompleted { get; set; }

        public bool? IsClustered { get; set; }

        public byte? RotationId { get; set; }

        public byte? StaticLegAxisId { get; set; }

        public byte? DynamicLegAxisId { get; set; }

        public byte? PaceId { get; set; }

        public short? SurfaceId { get; set; }

        public string OtherActivityType { get; set; }

        /// <summary>
        /// Height and Weight are plain doubles, and this class states no unit for either.
        /// </summary>
        public double? Height { get; set; }

        public double? Weight { get; set; }

        public byte? WidthTypeId { get; set; }

        public System.DateTime? DateOfBirth { get; set; }
    }
}
