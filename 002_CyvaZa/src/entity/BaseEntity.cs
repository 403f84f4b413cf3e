/*
 * Empty serializable base class that ADEntity and BalanceEntity extend; it adds no members of its
 * own.
 */
using System;

namespace CyvaZa.entity
{
    [Serializable]
    public class BaseEntity
    {
    }
}
