/*
 * Reports problems through the injected notifier instead of throwing. A plain message, or each
 * error of a FluentValidation result, becomes one notification. PerfomValidation runs a validator,
 * reports every error and returns whether the entity passed, so derived services can stop early on
 * false.
 */
using Domain.Classes;
using Domain.Interfaces;
using Domain.Notify;
using FluentValidation;
using FluentValidation.Results;

namespace Domain.Services
{
    public abstract class BaseService
    {
        private readonly INotifier _notifier;

        public BaseService(INotifier notifier)
        {
            _notifier = notifier;
        }

        protected void Notify(string message)
        {
            _notifier.Handle(new Notification(message));
        }
        protected void Notify(ValidationResult validationResult)
        {
            // Each validation error becomes its own notification, in the order FluentValidation
            // returns them.
            foreach (var error in validationResult.Errors)
            {
                Notify(error.ErrorMessage);
            }
        }

        protected bool PerfomValidation<TV, TE>(TV validator, TE entity) where TV : AbstractValidator<TE> where TE : Entity
        {
            var validationResult = validator.Validate(entity);

            if (validationResult.IsValid)
                return true;

            Notify(validationResult);

            return false;
        }


    }
}
