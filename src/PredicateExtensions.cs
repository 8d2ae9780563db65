/*
 * Combines Predicate<T> delegates into new delegates with short-circuit Or and And. OrAll and
 * AndAll fold a sequence of predicates into one.
 */
using System;
using System.Collections.Generic;

namespace _cyneVo
{
    public static class PredicateExtensions
    {
        public static Predicate<T> Or<T>(this Predicate<T> p1, Predicate<T> p2)
        {
            // p2 runs only when p1 returns false.
            return (T obj) => p1(obj) || p2(obj);
        }

        public static Predicate<T> And<T>(this Predicate<T> p1, Predicate<T> p2)
        {
            // p2 runs only when p1 returns true.
            return (T obj) => p1(obj) && p2(obj);
        }

        public static Predicate<T> False<T>()
        {
            return (T obj) => false;
        }

        public static Predicate<T> True<T>()
        {
            return (T obj) => true;
        }

        public static Predicate<T> OrAll<T>(IEnumerable<Predicate<T>> conditions)
        {
            // Starting from False makes an empty list reject every item. Each condition wraps the
            // previous result in order, so the conditions are tested first to last.
            Predicate<T> test = False<T>();
            foreach (Predicate<T> condition in conditions)
                test = test.Or(condition);
            return test;
        }

        public static Predicate<T> AndAll<T>(IEnumerable<Predicate<T>> conditions)
        {
            // Starting from True makes an empty list accept every item. For example, the
            // conditions x > 0 and x < 10 accept 5 and reject 12.
            Predicate<T> test = True<T>();
            foreach (Predicate<T> condition in conditions)
                test = test.And(condition);
            return test;
        }
    }
}
