/*
 * Rules for a user: Email must look like an email address, and UserName must not be null.
 */
using Domain.Classes;
using FluentValidation;

namespace Domain.Validation
{
    public class UserValidation : AbstractValidator<User>
    {
        public UserValidation()
        {
            RuleFor(c => c.Email).EmailAddress().WithMessage("Email inválido");
            RuleFor(a => a.UserName).NotNull().WithMessage("Username é obrigatório!");
        }
    }

}
