/*
 * Configures the rows that tie a slideshow to a profile: each row has its own Id key and points to
 * one Profile.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping
{
    public class SlideshowProfileMapping : IEntityTypeConfiguration<SlideshowProfile>
    {
        public void Configure(EntityTypeBuilder<SlideshowProfile> builder)
        {
            builder.HasKey(c => c.Id);
            builder.HasOne(c => c.Profile);
        }
    }
}
