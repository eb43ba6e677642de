/*
 * Maps presentation tag rows: Id is the key, and Tag is a single reference whose foreign key EF
 * Core infers by convention.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PresentationTagMapping : IEntityTypeConfiguration<PresentationTag>
{
    public void Configure(EntityTypeBuilder<PresentationTag> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.Tag);
    }
}
