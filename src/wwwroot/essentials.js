// The global functions that the library's components call through JS interop. A host includes
// this file after Blazor's own script.

// CookieStorage
window.setCookie = (key, value, expiry) => {
    let cookie = `${encodeURIComponent(key)}=${encodeURIComponent(value)}; path=/`;
    if (expiry) {
        cookie += `; expires=${new Date(expiry).toUTCString()}`;
    }
    document.cookie = cookie;
};

window.getCookie = key => {
    const prefix = `${encodeURIComponent(key)}=`;
    const cookie = document.cookie.split('; ').find(c => c.startsWith(prefix));
    return cookie ? decodeURIComponent(cookie.substring(prefix.length)) : null;
};

window.removeCookie = key => {
    document.cookie = `${encodeURIComponent(key)}=; path=/; expires=Thu, 01 Jan 1970 00:00:00 GMT`;
};

// HtmlEditor: an editable element of the script's own, beside the one Blazor renders (hidden), is
// the editor; it starts with the value and every edit hands its HTML back.
window.injectHtmlEditor = () => { };

window.createHtmlEditor = (element, value, dotNetRef) => {
    const editor = document.createElement('div');
    editor.contentEditable = 'true';
    editor.className = 'html-editor__content';
    editor.innerHTML = value ?? '';
    element.hidden = true;
    element.after(editor);
    editor.addEventListener('input', () => dotNetRef.invokeMethodAsync('UpdateValue', editor.innerHTML));
};

// MarkdownEditor: the textarea is the editor; every edit hands its text back.
window.injectMde = () => { };

window.createMde = (element, value, dotNetRef) => {
    element.value = value ?? '';
    element.addEventListener('input', () => dotNetRef.invokeMethodAsync('UpdateValue', element.value));
};

// MagicRows: brings the row whose id is given into view.
window.ScrollRowIntoView = id => document.getElementById(id)?.scrollIntoView({ block: 'center' });

window.ScrollRowIntoViewMultiSelect = window.ScrollRowIntoView;
