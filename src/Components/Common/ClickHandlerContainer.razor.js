// Calls the container's InvokeOutsideClickHandler when a click lands outside both the container
// and its parent element; the listener goes once the container has left the page.
export function addOutsideClickHandler(id, parentElement, dotNetRef) {
    const onClick = event => {
        const container = document.getElementById(id);
        if (!container) {
            document.removeEventListener('click', onClick);
            return;
        }
        if (container.contains(event.target) || (parentElement instanceof Node && parentElement.contains(event.target))) {
            return;
        }
        dotNetRef.invokeMethodAsync('InvokeOutsideClickHandler');
    };
    document.addEventListener('click', onClick);
}
