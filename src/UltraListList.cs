/*
 * Builds a two-dimensional grid of GameObjects as a signed-index list of UltraGoList rows, using
 * the same zero/down/up split, so cell (xx, yy) is row xx, column yy. Spawning first widens nearby
 * rows, then the outer list, then hands off to the row. The row receives yy as its own index and
 * xx as its second coordinate, so the tile's world position becomes (yy*90, 0, xx*90).
 */
using System.Collections.Generic;

using MarchingBytes;
using UnityEngine;
using System;


public class UltraListList {
	private List<UltraGoList> up;
	private List<UltraGoList> down;
	private List<UltraGoList> zero;
	/// <summary>
	/// Four rows per side are built up front, so Get works for xx from -3 to 3 before any resize.
	/// </summary>
	public UltraListList() {
		UltraGoList h = new UltraGoList();
		UltraGoList hu = new UltraGoList();
		UltraGoList hd = new UltraGoList();
		UltraGoList p1 = new UltraGoList();
		UltraGoList n1 = new UltraGoList();
		UltraGoList p2 = new UltraGoList();
		UltraGoList n2 = new UltraGoList();
		UltraGoList p3 = new UltraGoList();
		UltraGoList n3 = new UltraGoList();
		up = new List<UltraGoList>();
		down = new List<UltraGoList>();
		zero = new List<UltraGoList>();
		zero.Add(h);
		up.Add(hu);
		down.Add(hd);
		up.Add(p1);
		down.Add(n1);
		up.Add(p2);
		down.Add(n2);
		up.Add(p3);
		down.Add(n3);
	}
	
	public void Add(GameObject obj, int xx, int yy) {
		
		if (xx == 0){
			zero[xx].Add(obj, yy);
		}
		if (xx < 0){
			this.ResizeDown(-xx);
			down[-xx].Add(obj, yy);
		}
		if (xx > 0){
			this.ResizeUp(xx);
			up[xx].Add(obj, yy);
		}
	}
	
	public void ResizeUp(int xx) {
		while (up.Count <= xx+3) {
			UltraGoList kkk = new UltraGoList();
			up.Add(kkk);
		}
	}
	
	public void ResizeDown(int xx) {
		while (down.Count <= xx+3) {
			UltraGoList kkk = new UltraGoList();
			down.Add(kkk);
		}
	}
	
	public UltraGoList Get(int xx) {
		if (xx == 0){
			return zero[0];
		}
		if (xx < 0){
			return down[-xx];
		}
		
		return up[xx];
	}
	
	public GameObject GetGo(int xx, int yy) {
		return (Get(xx).Get(yy));
	}

	public void SpawnTile(string TileName, int xx, int yy, float rt){
		// Gives rows xx-2 to xx+2, except xx itself, column space up to yy so neighbouring lookups
		// at yy stay in range; those rows must already exist here.
		if (yy < 0) {
			Get(xx+1).ResizeDown(-yy);
			Get(xx-1).ResizeDown(-yy);
			Get(xx+2).ResizeDown(-yy);
			Get(xx-2).ResizeDown(-yy);	
		}
		if (yy > 0) {
			Get(xx+1).ResizeUp(yy);
			Get(xx-1).ResizeUp(yy);
			Get(xx+2).ResizeUp(yy);
			Get(xx-2).ResizeUp(yy);
		}
		
		if (xx > 0){
			this.ResizeUp(xx);
		}
		if (xx < 0){
			this.ResizeDown(-xx);
		}
		
		Get(xx).SpawnTile(TileName, yy, xx, rt);

	}
	public void SpawnAsNull(string TileName, int xx, int yy, float rt) {
		if (yy < 0) {
			Get(xx+1).ResizeDown(-yy);
			Get(xx-1).ResizeDown(-yy);
			Get(xx+2).ResizeDown(-yy);
			Get(xx-2).ResizeDown(-yy);	
		}
		if (yy > 0) {
			Get(xx+1).ResizeUp(yy);
			Get(xx-1).ResizeUp(yy);
			Get(xx+2).ResizeUp(yy);
			Get(xx-2).ResizeUp(yy);
		}
		
		if (xx > 0){
			this.ResizeUp(xx);
		}
		if (xx < 0){
			this.ResizeDown(-xx);
		}
		
		Get(xx).SpawnAsNull(TileName, yy, xx, rt);
	}
}
