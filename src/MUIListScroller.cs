/*
 * Turns pointer drags into scrolling for an MUIList or MUISlider on the same GameObject, once per
 * frame. Update finds the element the first time it is present, converts the mouse to GUI
 * coordinates, and checks whether any of five pointer slots has the element, or the list's slider,
 * among its pressed elements. A list with no slider follows the drag directly, keeps a smoothed
 * velocity, and coasts with damping after release; it can also snap to pages. A slider is moved by
 * the drag, clamped to 0..1, and its value is copied to the list. scrollPos, scrollVel and
 * touchLastFrame carry state from frame to frame, and scrollPos is refreshed at the end of every
 * frame that has an element.
 */
using UnityEngine;
public class MUIListScroller : MonoBehaviour {
	
	/// <summary>
	/// Released velocity loses this many screen side lengths per second, every second.
	/// </summary>
	public float scrollDamping = 1 ;
	public float overTheEdgeDamping =40 ;
	public float minimumStartMovingSpeed = 0.05f;
	public bool invertScroll = false ;
	/// <summary>
	/// Used as a divisor, so it must not be zero; 1 keeps no share of the previous velocity.
	/// </summary>
	public int SmoothingFrames = 5 ;
	public bool scrollByPage = false ;
	
	MUIElement watchedElement ;
	/// <summary>
	/// Pointer coordinate on the scroll axis from the previous frame, so each frame's delta is that
	/// frame's movement only.
	/// </summary>
	float scrollPos ;
	/// <summary>
	/// Smoothed velocity in GUI pixels per second; a positive value lowers the list's scroll value.
	/// </summary>
	float scrollVel ;
	
	bool mouseDownOnElement = false ;
	bool touchLastFrame = false ;
	int touchLastFrameIdx ;

	Vector2 lastMouseDownPosition ;
	bool isDragging = false ;
	bool hasSettled = true ;
	/// <summary>
	/// Page seen on the last drag frame; paging counts as settled once the list reaches a different
	/// page.
	/// </summary>
	int lastPage ;

	void Update() {
		if(watchedElement == null) {
			watchedElement = GetComponent<MUIList>();
			if( watchedElement != null )
			{
				MUIList watchedElmList = watchedElement as MUIList ;
				watchedElmList.DoEvent( MUIEvent.MomentumScrollSettled );
			}
			
			if( watchedElement == null )
				watchedElement = GetComponent<MUISlider>();
		}
		
		if( watchedElement == null )
			return ;
		
		Vector2 guiMousePos = MUISystem.instance.ScreenToGUIPoint( InputEx.mousePosition ) ;
		mouseDownOnElement = false ;
		MUISlider slider ;
		MUIList list = watchedElement as MUIList ;
		if( list != null )
			slider = list.slider ;
		else
			slider = watchedElement as MUISlider ;
		
		bool hasSlider = slider != null ? true : false ;
		
		//计算出当前重新定位之前滑动条的坐标在x坐标或者y坐标中的位置
		float currentPos ;
		if( hasSlider )
		{
			if( slider.direction == MUISlideDirection.Left || slider.direction == MUISlideDirection.Right )
			{
				currentPos = guiMousePos.x ;
			}
			else
			{
				currentPos = guiMousePos.y ;
			}
		}
		else
		{
			currentPos = list.type == ListType.Horizontal ? guiMousePos.x : guiMousePos.y ;
		}
		
		//拖拽期间可能切换鼠标所点击的item , 导致鼠标拖拽过程在列表项上的重复拖拽问题
		int touchedElementMouseIndex = 0 ;
		// break only leaves the inner loop, so if several pointers press the element, the highest
		// slot index wins.
		for( int mouseIndex = 0; mouseIndex < 5; mouseIndex++ )
		{
			MUISystem.MUIMouseInfo mouseInfo = MUISystem.instance.mouseInfo[mouseIndex];
			
			for( int i = 0; i < mouseInfo.allMouseDownElements.Count; i++ ) {
				if( hasSlider )
				{
					if( MUISystem.instance.mouseInfo[mouseIndex].allMouseDownElements[i] == slider ) {
						touchedElementMouseIndex = mouseIndex ;
						mouseDownOnElement = true ;
						break;
					}
				}
				else if( MUISystem.instance.mouseInfo[mouseIndex].allMouseDownElements[i] == watchedElement ) {
					touchedElementMouseIndex = mouseIndex ;
					mouseDownOnElement = true ;
					break;
				}
			}
		}
		
		//非engine级的滑动条处理 , 用户手动 划动列表
		if( !hasSlider )
		{
			//只有list可以以页为单位滚动，以func的type来判断是水平还是垂直滚动。
			float clipDirection ;
			// clipDirection is -1 when the list clips from the right or top, otherwise 1, so the
			// drag sign matches the content direction.
			if(list.type == ListType.Horizontal) {
				if( list.horizontalClipStart == HorzClipType.Right )
					clipDirection = -1 ;
				else
					clipDirection = 1 ;
			}
			else {
				if( list.verticalClipStart == VertClipType.Top )
					clipDirection = -1 ;
				else
					clipDirection = 1 ;
			}
			clipDirection *= invertScroll ? -1 : 1 ;
			float currentScroll = list.GetScrollValue() ;
			
			//If we are touching the element
			if( mouseDownOnElement ) {
				// On the first touching frame scrollPos is reset to the pointer, so the first
				// delta is zero and no jump occurs.
				if( !touchLastFrame ) {
					scrollPos = currentPos ;
					scrollVel = 0f ;
				}
				if(!touchLastFrame) {
					//记录鼠标按下时的位置，如果松开手指时位置发生了移动并超过阈值，判定为“拖拽”，禁止子节点响应事件
					lastMouseDownPosition = guiMousePos ;
				}
				float dist = Vector3.Distance(lastMouseDownPosition, guiMousePos);
				// Movement beyond 1 GUI unit from the press turns the touch into a drag, and the
				// list's children stop taking input until release.
				if( !this.isDragging && dist > 1 ) {
					this.isDragging = true ;
					list.DisableChildInput();
				}
				touchLastFrame = true ;
				touchLastFrameIdx = touchedElementMouseIndex ;
				if( scrollByPage ) 
				{
					lastPage = list.GetCurrentPage_Internal() ;
				}
				// Example: the pointer moves 20 units with clipDirection -1, giving -20; with
				// maxOffset 400 the scroll value rises by 0.05.
				float scrollAmount = clipDirection * ( currentPos - scrollPos ) ;
				
				//适当调整滑动速率，非0到1之间放慢滑动速率。
				if( currentScroll < 0 || currentScroll > 1 )
					scrollAmount *= 0.5f ;
				
				float maxOffset = list.GetMaxScrollOffset();
				// A zero or negative offset means there is nothing to scroll, so the value is
				// pinned to 0.
				if( maxOffset > 0 ) {
					float newScroll = list.GetScrollValue() - ( scrollAmount / maxOffset ) ;
					// Velocity in pixels per second, blended with a decaying share of the previous
					// velocity. With SmoothingFrames = 5, each frame keeps 4/5 of the old value
					// and adds the new frame's speed. A frame with no time (the game paused)
					// leaves it as it is.
					if( Time.deltaTime > 0 )
						scrollVel = scrollAmount / Time.deltaTime + scrollVel * ( SmoothingFrames - 1 ) / SmoothingFrames ;
					if( scrollByPage ) {
						// A frame with under 1 unit of movement zeroes the velocity; real movement
						// marks paging as unsettled so release will snap.
						if( Mathf.Abs( currentPos - scrollPos ) < 1f )
							scrollVel = 0f ;
						else
							hasSettled = false ;
					}
					
					list.SetScrollValue( newScroll ) ;
				} else {
					list.SetScrollValue( 0 ) ;
				}
			}
			else {//If we are not touching the element
				if( isDragging ) {
					isDragging = false ;
					list.EnableChildInput();
				}
				touchLastFrame = false ;
				float damping = scrollDamping ;
				if( currentScroll < 0 || currentScroll > 1 )
					damping = overTheEdgeDamping ;
				
				int sideLength = list.type == ListType.Horizontal ? MUISystem.instance.guiWidth : MUISystem.instance.guiHeight ;
				// Example: damping 1, guiHeight 960, deltaTime 0.02 removes 19.2 from the speed;
				// the next line never lets it cross zero.
				float dampAmmount = damping * sideLength * Time.deltaTime ;
				scrollVel = Mathf.Max( 0, Mathf.Abs( scrollVel ) - dampAmmount ) * Mathf.Sign( scrollVel );
				
				if( scrollByPage ) 
				{
					int currentPage = list.GetCurrentPage_Internal() ;
					float fixscroll = currentScroll * list.GetMaxScrollOffset() ;
					if( !hasSettled ) {
						float pageStart = currentPage * list.GetPageSize() ;//此页的开始
						float pageEnd = pageStart + list.GetPageSize() ;//此页的结束
						// Paging settles, and MomentumScrollSettled fires, when the page changed
						// or the offset reached either end.
						if( currentPage != lastPage || fixscroll <=0 || fixscroll >= list.GetMaxScrollOffset() ) {
							hasSettled = true ;
							lastPage = currentPage ;
							list.DoEvent( MUIEvent.MomentumScrollSettled ) ;
						}
						
						if( !hasSettled ) {
							// A stopped list heads for the nearer page edge: nearer the start
							// gives a positive velocity, which lowers the scroll value.
							if( scrollVel == 0 ) {
								int turnDir ;
								if( Mathf.Abs( fixscroll - pageStart ) < Mathf.Abs( pageEnd - fixscroll ) )
									turnDir = -1 ;
								else
									turnDir = 1 ;
								
								// The snap speed is ten page sizes per second; a 200-pixel page
								// gives 2000.
								scrollVel = 2000 * -turnDir * ( list.GetPageSize() / 200f ) ;
							} else {
								scrollVel = 2000 * Mathf.Sign( scrollVel ) * ( list.GetPageSize() / 200f ) ;
							}
						} else {
							scrollVel = 0 ;
						}
					}
				}
				
				float maxScrollOffset = list.GetMaxScrollOffset();
				if( maxScrollOffset > 0 ) {
					// Dividing by SmoothingFrames undoes the build-up of the smoothed velocity,
					// which settles near five times the per-frame speed when SmoothingFrames is 5.
					float newScroll = list.GetScrollValue() - scrollVel / SmoothingFrames * Time.deltaTime / maxScrollOffset ;
					
					if( newScroll < 0 ) {
						// With no velocity left, an overshoot past either end is halved each
						// frame, pulling the list back toward the 0..1 range.
						if( scrollVel == 0) 
						{
							newScroll *= 0.5f ;
						}
					} else if( newScroll > 1 && scrollVel == 0) {
						newScroll = 1f + ( ( newScroll - 1f)  * .5f ) ;
					}
					
					list.SetScrollValue( newScroll, true );
				}
			}
		} else { // mWatchElement是管理列表的引擎级滑动条 ScrollBar , 用户在拖动ScrollBar
			//If we are continuing to touch a slider set by engine
			//look for signs that we are either continuing a touch from earlier,
			//or that we are about to touch somewhere
			if( touchLastFrame && MUISystem.instance.mouseInfo[touchLastFrameIdx].mouseDown ) {
				mouseDownOnElement = true;
				touchedElementMouseIndex = touchLastFrameIdx ;
			}

			if( mouseDownOnElement ) {
				if( !touchLastFrame ) {
					scrollPos = currentPos ;
					scrollVel = 0f ;
				}
				touchLastFrame = true ;
				touchLastFrameIdx = touchedElementMouseIndex ;
				
				float delta = currentPos - scrollPos ;

				if( slider.maximumSlidePixels > 0 ) {
					float newScrollValue ;
					
					// Right and Top add the delta, Left and Bottom subtract it; example: 30 units
					// on a 300-pixel slide moves the value by 0.1.
					if( slider.direction == MUISlideDirection.Right ) {
						newScrollValue = Mathf.Clamp01( slider.GetScrollValue() + ( delta / slider.maximumSlidePixels ) ) ;
					} else if( slider.direction  == MUISlideDirection.Left) {
						newScrollValue = Mathf.Clamp01( slider.GetScrollValue() - ( delta / slider.maximumSlidePixels ) ) ;
					} else if( slider.direction  == MUISlideDirection.Top) {
						newScrollValue = Mathf.Clamp01( slider.GetScrollValue() + ( delta / slider.maximumSlidePixels ) ) ;
					} else { // direction  == MUISlideDirection.Bottom 
						newScrollValue = Mathf.Clamp01( slider.GetScrollValue() - ( delta / slider.maximumSlidePixels ) ) ;
					}

					if( list != null )
						list.SetScrollValue( newScrollValue ) ;

					slider.SetScrollValue(newScrollValue) ;
				}
				else {
					if( list != null )
						list.SetScrollValue( 0 ) ;
					
					slider.SetScrollValue( 0 ) ;
				}
			} else {
				touchLastFrame = false ;
			}
		}

		// Stored in every branch, so the next frame measures movement from here.
		scrollPos = currentPos ;
	}
}
