using System;
using System.Collections.Generic;

namespace Util {
/*****************************************************
 * ListUtil
 * 
 * A Utility Class to help expand the functionality of Lists.
 *****************************************************/
public static class ListUtil
{
	/// <summary>
	/// Returns [0, 1, ..., indexCount-1]; for example, 3 gives [0, 1, 2]. A count of 0 gives an
	/// empty list, and a negative count throws from the List capacity constructor.
	/// </summary>
	public static List<int> CreateIndexList(int indexCount) {
		List<int> indices = new List<int>(indexCount);
		for (int i = 0; i < indexCount; i++) {
			indices.Add(i);
		}
		return indices;
	}

	/// <summary>
	/// Returns a List&lt;containedType&gt; typed as object, for element types known only at run
	/// time. Callers must cast it or use it through the non-generic list interfaces.
	/// </summary>
	public static object CreateListOf(Type containedType)
	{
		Type genericListType = typeof(List<>).MakeGenericType(new Type[] { containedType });
		return Activator.CreateInstance(genericListType);
	}
	
	/// <summary>
	/// Creates a list of a select type using their default constructor.
	/// </summary>
	public static List<T> Create<T>(int length) where T : new()
	{
		List<T> list = new List<T>(length);
		for (int i = 0; i < length; i++)
		{
			list.Add(new T());
		}
		return list;
	}

	/// <summary>
	/// Create a list of a certain type using a defined function.
	/// </summary>
	public static List<T> Create<T>(int length, Func<T> createFunc)
	{
		List<T> list = new List<T>(length);
		for (int i = 0; i < length; i++)
		{
			list.Add(createFunc());
		}
		return list;
	}
	
	/// <summary>
	/// Creates a list with the objects supplied.
	/// </summary>
	public static List<T> Create<T>(int length, T baseObj)
	{
		// Every slot holds the same baseObj, so for a reference type all entries share one
		// instance.
		List<T> list = new List<T>(length);
		for (int i = 0; i < length; i++)
		{
			list.Add(baseObj);
		}
		return list;
	}

	/// <summary>
	/// Creates a list with the params of this function.
	/// </summary>
	public static List<T> Create<T>(params T[] list)
	{
		int length = list.Length;
		List<T> result = new List<T>(length);

		for (int i = 0; i < length; i++)
		{
			result.Add(list[i]);
		}
		return result;
	}

	/// <summary>
	/// Sets every value of the IList to the given value.
	/// </summary>
	public static void Reset<T>(this IList<T> container, T value)
	{
		int count = container.Count;
		for (int i = 0; i < count; i++)
		{
			container[i] = value;
		}
	}
	
	/// <summary>
	/// Given an index of a sequence, moves the item at that index to the back of the list, 
	/// and removes the last element of the list. They swap positions!
	/// NOTE: Does not preserve list order.
	/// </summary>
	public static void RemoveAtWithLastSwap<T>(this IList<T> container, int index)
	{
		// O(1) removal: the last element overwrites the slot at index, then the tail is removed.
		// If index is the last index, that slot is overwritten with itself and then removed. An
		// empty list throws.
		int lastElementIndex = container.Count-1;
		T lastElement = container[lastElementIndex];
		container[index] = lastElement;
		container.RemoveAt(lastElementIndex);
	}

	/// <summary>
	/// Returns and removes the last element of an IList to act as if it were a stack.
	/// </summary>
	public static T Pop<T>(this IList<T> container)
	{
		// Throws on an empty list, as Back, Last and Shift do.
		int lastElementIndex = container.Count-1;
		T lastElement = container[lastElementIndex];
		container.RemoveAt(lastElementIndex);
		return lastElement;
	}
	
	/// <summary>
	/// Inserts a value at the beginning of a list.
	/// </summary>
	public static void Unshift<T>(this IList<T> container, T obj)
	{
		container.Insert(0, obj);
	}
	
	/// <summary>
	/// Removes the first value of a list and returns it.
	/// </summary>
	public static T Shift<T>(this IList<T> container)
	{
		// RemoveAt(0) shifts every remaining element down, so on a List this is O(n).
		T returnVal = container[0];
		container.RemoveAt(0);
		return returnVal;
	}

	/// <summary>
	/// Gets the last value of an IList.
	/// </summary>
	public static T Back<T>(this IList<T> container)
	{
		return container[container.Count-1];
	}
	
	/// <summary>
	/// Frees and then clears the IList.
	/// </summary>
	public static void ClearAndFree<T>(this IList<T> container) where T : IFreeable
	{
		// Every element is freed before the Clear. If a free call throws, the list is left
		// uncleared.
		int count = container.Count;
		for (int i = 0; i < count; i++)
		{
			container[i].free();
		}
		container.Clear();
	}
	
	/// <summary>
	/// Clone the entire IList to another one.
	/// </summary>
	public static void CloneInto<T>(this IList<T> from, IList<T> to) where T : ICloneable
	{
		int length = from.Count;
		for (int i = 0; i < length; i++)
		{
			T obj = from[i];
			obj = (T)obj.Clone();
			to.Add(obj);
		}
	}
	
	/// <summary>
	/// Clone the entire IList to the caller.
	/// </summary>
	public static object Clone<T>(this IList<T> container) where T : ICloneable
	{
		// The copy comes from the runtime type's parameterless constructor, so that type must have
		// one. Elements are copied through their own Clone.
		Type type = container.GetType();
		IList<T> list = Activator.CreateInstance(type) as IList<T>;
		int length = container.Count;
		for (int i = 0; i < length; i++)
		{
			list.Add((T)container[i].Clone());
		}
		return list;
	}
	
	/// <summary>
	/// Appends the objects from the param IList to the caller IList.
	/// </summary>
	public static void Append<T>(this IList<T> to, IList<T> from) 
	{
		int length = from.Count;
		for (int i = 0; i < length; i++)
		{
			to.Add(from[i]);
		}
	}
	
	/// <summary>
	/// Appends the objects from the caller IList to the param IList.
	/// </summary>
	public static void AppendTo<T>(this IList<T> from, IList<T> to) 
	{
		int length = from.Count;
		for (int i = 0; i < length; i++)
		{
			to.Add(from[i]);
		}
	}
	
	/// <summary>
	/// Adds multiple objects to one object. NOTE: Since it is defaulted to IList only, you will always need a specific use when calling
	/// </summary>
	public static void Add<T>(this IList<T> container, params T[] objects)
	{
		foreach (T obj in objects)
		{
			container.Add(obj);
		}
	}
	
	/// <summary>
	/// Turns an IList into an array.
	/// </summary>
	public static T[] ToArray<T>(this IList<T> container) where T : new()
	{
		int length = container.Count;
		T[] array = new T[length];
		for (int i = 0; i < length; i++)
		{
			array[i] = container[i];
		}
		return array;
	}

	public static T Last<T>(this IList<T> container)
	{
		return container[container.Count-1];
	}
}

}
