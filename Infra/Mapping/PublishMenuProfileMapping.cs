/*
 * Maps menu-to-profile rows: Id is the key, and Profile is a single reference whose foreign key EF
 * Core infers.
 */
using Domain.Classes;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace Infra.Mapping;

public class PublishMenuProfileMapping : IEntityTypeConfiguration<PublishMenuProfile>
{
    public void Configure(EntityTypeBuilder<PublishMenuProfile> builder)
    {
        builder.HasKey(c => c.Id);

        builder.HasOne(c => c.Profile);
    }
}
