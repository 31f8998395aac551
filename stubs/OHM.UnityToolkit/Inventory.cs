// Replacement for the studio toolkit's inventory types: typed ids compared by value, transaction
// units (type, count), lists of them and an inventory of counts; and the empty achievements data.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OHM.UnityToolkit.Inventory
{
    [Serializable]
    public class TUTypeStrId<TCat> where TCat : struct
    {
        public TCat type;
        public string id;

        public TUTypeStrId(TCat type, string id)
        {
            this.type = type;
            this.id = id;
        }

        public override bool Equals(object obj)
        {
            return obj is TUTypeStrId<TCat> other && EqualityComparer<TCat>.Default.Equals(type, other.type)
                && (id ?? "") == (other.id ?? "");
        }

        public override int GetHashCode()
        {
            return type.GetHashCode() ^ (id ?? "").GetHashCode();
        }

        public static bool operator ==(TUTypeStrId<TCat> a, TUTypeStrId<TCat> b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(TUTypeStrId<TCat> a, TUTypeStrId<TCat> b)
        {
            return !(a == b);
        }
    }

    [Serializable]
    public class TransactionUnit<T>
    {
        public T type;
        public int count;

        public TransactionUnit(T type, int count)
        {
            this.type = type;
            this.count = count;
        }
    }

    [Serializable]
    public class TransactionUnitList<T>
    {
    }

    [Serializable]
    public class Inventory<T>
    {
        [SerializeField] List<TransactionUnit<T>> units = new List<TransactionUnit<T>>();

        public int GetCount(T type)
        {
            var unit = units.Find(u => Equals(u.type, type));
            return unit == null ? 0 : unit.count;
        }

        public void SetCount(T type, int count)
        {
            var unit = units.Find(u => Equals(u.type, type));
            if (unit == null)
            {
                units.Add(new TransactionUnit<T>(type, count));
            }
            else
            {
                unit.count = count;
            }
        }

        public void AddReward(T type, int count)
        {
            SetCount(type, GetCount(type) + count);
        }

        public void AddReward(TransactionUnit<T> unit)
        {
            AddReward(unit.type, unit.count);
        }

        public bool HasCost(TransactionUnit<T> unit)
        {
            return GetCount(unit.type) >= unit.count;
        }

        public bool PayCost(TransactionUnit<T> unit)
        {
            if (!HasCost(unit))
            {
                return false;
            }
            AddReward(unit.type, -unit.count);
            return true;
        }
    }
}

namespace OHM.UnityToolkit.Achievements
{
    [Serializable]
    public class AchievementsData
    {
    }
}
