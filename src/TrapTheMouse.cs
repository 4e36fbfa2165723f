/*
 * Plays one hex-grid level in which each click blocks a cell and the mouse then takes one step.
 * Open cells have a child index above zero and blocked cells have zero. Start gives the open cells
 * random pictures, hooks their clicks and reads the mouse's column and row from its parent cell's
 * name. After each click, MouseMove lets the mouse escape if it stands on a border, declares it
 * trapped if a flood fill through open neighbours reaches no border cell, and otherwise moves it
 * along its current direction, picking another direction when blocked. Results go out through
 * TrapTheMouseLevelDone (1 trapped, 0 escaped), and sound requests go out through DoSound.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EduUtils.Visual;
using EduUtils.GameUtil;
using EduUtils.Events;
 using DG.Tweening;
public class TrapTheMouse : MonoBehaviour{
	public ParticleSystemCleaner goodEffectPrefab;
	public ParticleSystemCleaner poofEffectPrefab;
	public float timeCalcSpeed = 0.1f;
	public float mouseMoveSpeed =0.5f;
	/// <summary>
	/// Indexed as grid[x][y], with columns outside and rows inside; every bounds check uses the row
	/// count of grid[0] for all columns.
	/// </summary>
	public MultiDimensionalSpriteArray[] grid;
	public Transform mouse;
	public Animator mouseAnimator;
	public bool canClick;
	
	private Randomizer rndHex;
	private int mouseX;
	private int mouseY;
	/// <summary>
	/// Read by the switch in MouseMove: 0 heads to column x-1, 1 to row y+1, 2 to column x+1, 3 to
	/// row y-1.
	/// </summary>
	private int mouseDirection;
	public event UnityAction<int> TrapTheMouseLevelDone;
	void Start(){
		rndHex = new Randomizer(1,grid[0].elements[0].children.Length-1,false);
		for(int i=0;i<grid.Length;i++){
			for(int j=0;j<grid[i].elements.Length;j++){
				// Child 0 marks a blocked cell, so only open cells get a picture and a click
				// handler; the Randomizer is reset when it runs out so every open cell still gets
				// a number.
				if(grid[i].elements[j].CurrentChildIndex > 0){
					if(!rndHex.randomRule.hasNumbersLeft()){
						rndHex.randomRule.Reset();
					}
					grid[i].elements[j].setCurrentChildIndex(rndHex.getRandom());
					
					grid[i].elements[j].gameObject.GetOrAddComponent<SequenceMouseEvent>().MouseEvent+=CellClicked;
				}
			}
		}
		//mouse starting position
		string[] parts = mouse.parent.name.Split('_');
		// The coordinates follow the underscores in the parent's name; for example, a name like
		// "Cell_3_4" gives mouseX 3 and mouseY 4.
		mouseX = int.Parse(parts[1]);
		mouseY = int.Parse(parts[2]);
		mouseDirection = UnityEngine.Random.Range(0,4);
		putQ();
	}
	
	public event UnityAction<int> DoSound;
	
	private void CellClicked(ObjectSequence target, MouseEventType type){
		if(type == MouseEventType.Up && canClick){
			// Clicks on the mouse's own cell are ignored, so the mouse never stands on a blocked
			// cell.
			if(mouse.parent.gameObject == target.gameObject) return;
#region sound
			 if(DoSound != null) DoSound(2);
#endregion
			// Clicks stay off until the mouse finishes moving, and the handler is removed so a
			// blocked cell cannot be clicked again.
			canClick = false;
			target.gameObject.GetComponent<SequenceMouseEvent>().MouseEvent -= CellClicked;
			Instantiate(poofEffectPrefab, target.transform.position, Quaternion.identity);
			// Child 0 is the blocked state that the path and neighbour checks treat as closed.
			target.setCurrentChildIndex(0);
			MouseMove();
		}
	}
	private bool IsMouseTrapped(){
		int up;
		int down;
		if(mouseX%2 == 0){
			up = mouseY-1;
			down = mouseY;
		}
		else{
			up = mouseY;
			down = mouseY+1;
		}
		if(mouseX-1 >= 0){
			if(up>=0 && grid[mouseX-1][up].CurrentChildIndex >0 ) return false;
			if(down>=0 && grid[mouseX-1][down].CurrentChildIndex >0 ) return false;
		}
		if(mouseX+1 < grid.Length){
			if(up < grid[0].elements.Length && grid[mouseX+1][up].CurrentChildIndex >0 ) return false;
			if(down < grid[0].elements.Length && grid[mouseX+1][down].CurrentChildIndex >0 ) return false;
		}
		if(mouseY-1 >= 0 && grid[mouseX][mouseY-1].CurrentChildIndex >0 ) return false;
		if(mouseY+1 < grid[0].elements.Length && grid[mouseX][mouseY+1].CurrentChildIndex >0 ) return false;
		return true;
	}
	/// <summary>
	/// Runs a depth-first search from the mouse's cell over open neighbours and reports true when
	/// none of the reached cells lies on the grid's border.
	/// </summary>
	private bool IsMouseCutOff(){
		List<ObjectSequence> usedCells = new List<ObjectSequence>();
		int exitCount = 0;
		CheckMouseTrapped(grid[mouseX][mouseY],usedCells,ref exitCount);
		return exitCount == 0;
	}
	/// <summary>
	/// usedCells stops any cell from being visited twice, which bounds the recursion depth by the
	/// number of open cells; exitCount counts reached border cells, starting cell included.
	/// </summary>
	private void CheckMouseTrapped(ObjectSequence currentCell,List<ObjectSequence> usedCells,ref int exitCount){
		GridPoint gp = currentCell.gameObject.GetComponent<CellController>().position;
		if(gp.x == 0 || gp.x == grid.Length-1 || gp.y == 0 || gp.y == grid[0].elements.Length-1 ){
			exitCount++;
		}
		usedCells.Add(currentCell);
		List<ObjectSequence> neighbours = currentCell.gameObject.GetComponent<CellController>().neighbours;
		foreach(ObjectSequence neighbour in neighbours){
			if(!usedCells.Contains(neighbour) && neighbour.CurrentChildIndex >0){
				CheckMouseTrapped(neighbour,usedCells,ref exitCount);
			}
		}
	}
	/// <summary>
	/// Returns the border code (0 first column, 2 last column, 3 first row, 1 last row) or -1;
	/// columns are checked first, so a corner cell gets its column's code, and MouseEscaped turns
	/// the code into a run direction.
	/// </summary>
	private int CanMouseEscape(){
		if(mouseX == 0) return 0;
		if(mouseX == grid.Length-1) return 2;
		if(mouseY == 0) return 3;
		if(mouseY == grid[0].elements.Length-1) return 1;
		return -1;
	}
	private void MouseMove(){
		// The escape check must come first: once it returns -1, the mouse is off every border, so
		// mouseX±1 and mouseY±1 below are valid indices without bounds checks.
		int mouseEscaped = CanMouseEscape();
		if(mouseEscaped != -1){
			StartCoroutine(MouseEscaped(mouseEscaped));
			return;
		}
		if(IsMouseCutOff()){
			MouseTrapped();
			return;
		}
		switch(mouseDirection){
			case 0:{//balfele
				int tempMouseY;
				// Hex offset: in column x-1 the neighbours are rows y and y-1 for even x, and y
				// and y+1 for odd x. Example: a mouse at (3,4) heading 0 tries (2,4), then (2,5).
				if(mouseX%2==0){
					tempMouseY = mouseY-1;
				}
				else{
					tempMouseY = mouseY+1;
				}
				if(grid[mouseX-1][mouseY].CurrentChildIndex >0 ){
					MoveMouse(mouseX-1,mouseY);
				}
				else if(grid[mouseX-1][tempMouseY].CurrentChildIndex >0 ){
					MoveMouse(mouseX-1,tempMouseY);
				}
				else{
					// Retrying with a new direction only ends if some direction has an open cell;
					// IsMouseCutOff having found an open path only makes this likely.
					do{
						mouseDirection = UnityEngine.Random.Range(0,4);
					}
					while(mouseDirection == 0);
					MouseMove();
					return;
				}
				}break;
			case 1:{//felfele
				int tempMouseY;
				// Tries row y+1 in the same column first, then the side cell at tempMouseY (row y
				// for even x, y+1 for odd x), with a coin flip deciding whether x-1 or x+1 is
				// tried first.
				if(mouseX%2==0){
					tempMouseY = mouseY;
				}
				else{
					tempMouseY = mouseY+1;
				}
				if(grid[mouseX][mouseY+1].CurrentChildIndex >0 ){
					MoveMouse(mouseX,mouseY+1);
				}
				else{
					int rnd = UnityEngine.Random.Range(0,2);
					if(rnd == 0){
						if(grid[mouseX-1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX-1,tempMouseY);
						}
						else if(grid[mouseX+1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX+1,tempMouseY);
						}	
						else{
							do{
								mouseDirection = UnityEngine.Random.Range(0,4);
							}
							while(mouseDirection == 1);
							MouseMove();
							return;
						}	
					}
					else{
						if(grid[mouseX+1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX+1,tempMouseY);
						}
						else if(grid[mouseX-1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX-1,tempMouseY);
						}
						else{
							do{
								mouseDirection = UnityEngine.Random.Range(0,4);
							}
							while(mouseDirection == 1);
							MouseMove();
							return;
						}
					}
				}
				}break;
			case 2:{//jobbra
				int tempMouseY;
				// Mirrors case 0 on column x+1, using the same even/odd row offset.
				if(mouseX%2==0){
					tempMouseY = mouseY-1;
				}
				else{
					tempMouseY = mouseY+1;
				}
				if(grid[mouseX+1][mouseY].CurrentChildIndex >0 ){
					MoveMouse(mouseX+1,mouseY);
				}
				else if(grid[mouseX+1][tempMouseY].CurrentChildIndex >0 ){
					MoveMouse(mouseX+1,tempMouseY);
				}
				else{
					do{
						mouseDirection = UnityEngine.Random.Range(0,4);
					}
					while(mouseDirection == 2);
					MouseMove();
					return;
				}
				}break;
			case 3:{//lefele
				int tempMouseY;
				// Mirrors case 1 downward: row y-1 first, then side cells at row y-1 for even x
				// and row y for odd x.
				if(mouseX%2==0){
					tempMouseY = mouseY-1;
				}
				else{
					tempMouseY = mouseY;
				}
				if(grid[mouseX][mouseY-1].CurrentChildIndex >0 ){
					MoveMouse(mouseX,mouseY-1);
				}
				else{
					int rnd = UnityEngine.Random.Range(0,2);
					if(rnd == 0){
						if(grid[mouseX-1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX-1,tempMouseY);
						}
						else if(grid[mouseX+1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX+1,tempMouseY);
						}	
						else{
							do{
								mouseDirection = UnityEngine.Random.Range(0,4);
							}
							while(mouseDirection == 3);
							MouseMove();
							return;
						}	
					}
					else{
						if(grid[mouseX+1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX+1,tempMouseY);
						}
						else if(grid[mouseX-1][tempMouseY].CurrentChildIndex >0 ){
							MoveMouse(mouseX-1,tempMouseY);
						}
						else{
							do{
								mouseDirection = UnityEngine.Random.Range(0,4);
							}
							while(mouseDirection == 3);
							MouseMove();
							return;
						}
					}
				}
				}break;	
		}
	}
	/// <summary>
	/// Coordinates and parent change before the tween, so sliding the local position to zero lands
	/// the mouse on the new cell's centre over mouseMoveSpeed seconds.
	/// </summary>
	private void MoveMouse(int newX, int newY){
		mouseX = newX;
		mouseY = newY;
		mouse.parent = grid[newX][newY].transform;
		mouse.LookAt2D(grid[newX][newY].transform);
		RotateMouse(grid[newX][newY].transform.position);
		mouseAnimator.enabled = true;
		mouseAnimator.Play("move",0);
		mouse.DOLocalMove(Vector3.zero,mouseMoveSpeed).SetEase(Ease.Linear).OnComplete(()=>
		{
			mouseAnimator.enabled = false;
			// Reaching a border ends the level right away without waiting for another click;
			// otherwise clicks are reopened.
			int mouseEscaped = CanMouseEscape();
			if(mouseEscaped != -1){
				StartCoroutine(MouseEscaped(mouseEscaped));
				return;
			}
		canClick = true;
		});		
	}
	
	private void RotateMouse(Vector3 targetPosition){
		Vector3 vectorToTarget = targetPosition- mouse.position;
		// Atan2 measures from +x, and subtracting 90 turns the sprite's up axis toward the target;
		// for example, a target straight to the right gives -90 degrees.
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x)*Mathf.Rad2Deg-90;
		mouse.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
	}
	
	/// <summary>
	/// Moves the mouse 3 world units in the direction that matches the border code, then reports 0
	/// through EndGameBad; canClick is not set back, so clicks stay off.
	/// </summary>
	IEnumerator MouseEscaped(int dir){
		mouse.rotation = Quaternion.identity;
		mouseAnimator.enabled = true;
		 if(DoSound != null) DoSound(0);
		mouseAnimator.Play("happy",0);
		yield return new WaitForSeconds(1.4f);
		mouseAnimator.Play("move",0);
		mouse.parent = null;
		Vector3 endPos;
		switch(dir){
			case 0:{endPos = new Vector3(mouse.position.x,mouse.position.y+3f,0f);}break;
			case 1:{endPos = new Vector3(mouse.position.x+3f,mouse.position.y,0f);}break;
			case 2:{endPos = new Vector3(mouse.position.x,mouse.position.y-3f,0f);}break;
			case 3:{endPos = new Vector3(mouse.position.x-3f,mouse.position.y,0f);}break;
			default:	endPos = new Vector3(mouse.position.x,mouse.position.y+3f,0f);break;
		}
		RotateMouse(endPos);
		mouse.DOMove(endPos,mouseMoveSpeed).SetEase(Ease.Linear).OnComplete(EndGameBad);
	}
	private void MouseTrapped(){
		mouse.rotation = Quaternion.identity;
		mouseAnimator.enabled = true;
		mouseAnimator.Play("trapped",0);
		Debug.Log("MOUSE TRAPPED");
		
		if(DoSound != null) DoSound(1);
		// The win is reported only when this effect signals it is done, so the report waits for
		// the effect to finish.
		ParticleSystemCleaner effect = Instantiate(goodEffectPrefab, mouse.position, Quaternion.identity);
		effect.ParticleSystemDone+=EndGameGood;
	}
	private void EndGameGood(ParticleSystemEvent target){
		if(TrapTheMouseLevelDone != null) TrapTheMouseLevelDone(1);
	}
	private void EndGameBad(){
		if(TrapTheMouseLevelDone != null) TrapTheMouseLevelDone(0);
	}
	#region queue
	/// <summary>
	/// Reopens clicks once Start has set up the grid.
	/// </summary>
	void putQ(){
		canClick = true;
	}
	#endregion
}
