/*
 * Enumerates every truth assignment over a set of prerequisites. Each prerequisite is given a
 * distinct power-of-two weight (1, 2, 4, …), and _size ends as 2^n. Each index from 0 to _size−1
 * is one assignment, in which a prerequisite is true when its bit is set in the index. Example:
 * for [A, B], A=1, B=2 and _size=4. Index 2 makes only B true, and index 3 makes both true.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using GarlaTro.Contracts.Prerequisites;

namespace GarlaTro.Tools.Metadata;

internal sealed class PrerequisiteTheory
    : IEnumerable<ISyncPrerequisiteProvider<bool>>
{
    private readonly int _size;
    private readonly Dictionary<IPrerequisite, int> _prerequisites = [];

    public PrerequisiteTheory(IEnumerable<IPrerequisite> prerequisites)
    {
        var value = 1;

        foreach (var prerequisite in prerequisites)
        {
            // Dictionary.Add throws on a repeated prerequisite, so the input must not contain
            // duplicates.
            _prerequisites.Add(prerequisite, value);
            value *= 2;
        }

        _size = value;
    }

    public IEnumerator<ISyncPrerequisiteProvider<bool>> GetEnumerator()
        => new PrerequisiteTheoryEnumerator(this);

    IEnumerator IEnumerable.GetEnumerator()
        => GetEnumerator();

    private sealed class PrerequisiteTheoryEnumerator
        : IEnumerator<ISyncPrerequisiteProvider<bool>>
    {
        private readonly PrerequisiteTheory _prerequisiteExpressionTheory;

        private int _index = -1;

        public PrerequisiteTheoryEnumerator(PrerequisiteTheory prerequisiteExpressionTheory)
        {
            _prerequisiteExpressionTheory = prerequisiteExpressionTheory;
        }

        public ISyncPrerequisiteProvider<bool> Current
        {
            get
            {
                // Reading Current before the first MoveNext or after the end throws, as with
                // standard enumerators.
                if ((_index is -1) || (_index >= _prerequisiteExpressionTheory._size))
                    throw new InvalidOperationException();

                return new PrerequisiteValueProvider(_prerequisiteExpressionTheory, _index);
            }
        }

        object IEnumerator.Current => Current;

        public void Dispose()
        {
            // Nothing to do here.
        }

        public bool MoveNext()
        {
            return ++_index < _prerequisiteExpressionTheory._size;
        }

        public void Reset()
        {
            _index = -1;
        }
    }

    private sealed class PrerequisiteValueProvider
        : ISyncPrerequisiteProvider<bool>
    {
        private readonly PrerequisiteTheory _prerequisiteExpressionTheory;

        private readonly int _index;

        public PrerequisiteValueProvider(PrerequisiteTheory prerequisiteExpressionTheory, int index)
        {
            _index = index;
            _prerequisiteExpressionTheory = prerequisiteExpressionTheory;
        }

        /// <summary>
        /// The dictionary indexer throws for a prerequisite that is not part of this theory.
        /// </summary>
        public bool GetValue(IPrerequisite prerequisite)
            => (_prerequisiteExpressionTheory._prerequisites[prerequisite] & _index) != 0;
    }
}
