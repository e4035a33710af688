/*
 * Declares an empty class with only a parameterless constructor.
 */
using Util;
using Loading;

using UnityEngine;

namespace Sound {
	public class MyClass {
		public MyClass () {
		}
	}
}
