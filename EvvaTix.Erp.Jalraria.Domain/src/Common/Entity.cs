/*
 * Base class that gives every entity an Id of the chosen key type, which only derived classes can
 * set.
 */
namespace EvvaTix.Erp.Jalraria.Domain.Common;

public abstract class Entity<TKey>
{
    public TKey Id { get; protected set; } = default!;
}
