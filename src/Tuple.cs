/*
 * Holds three integer indices as a plain mutable group of fields.
 */
using UnityEngine;

class Tuple
{
	public int index1;
	public int index2;
	public int index3;
}
